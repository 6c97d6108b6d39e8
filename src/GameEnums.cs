/// <summary>
/// Holds eleven small game enums, and each sets its first member to zero explicitly, so a
/// default-initialised field of any of them takes that member.
/// </summary>
public enum DialogBoxType {
	NinePatch=0, TriStage
}

/// <summary>
/// A spider's current move; picks what runs when the move ends.
/// </summary>
public enum EndProcessType {
	Anchoring=0, Move, Fall, Run, Dead
}

public enum EraseType {
	GOAL=0, BOUNCE, DRIFTDOWN, POTION, SUCK
}

/// <summary>
/// UpgradeControl passes FirstUpgrade with an empty string to HintController.SearchHint when the
/// upgrade screen starts.
/// </summary>
public enum HintType {
	AtLevel=0, ChapterStart, Tool, FirstUpgrade, UpgradeAffordable, Elixir, Spider, Objective, Disable
}

public enum MakerType {
	Default=0, ReplaceChapter
}

public enum ProgressTarget {
	Horizontal=0, Vectical
}

public enum SoundType {
	MATCH3=0, MATCH3PLUS, BUBBLEPOP, CHAINBREAK, TILEGET, SCOREADD, GOALDONE
}

public enum Status {
	NA=0, READY, ERASED, SWAPPING, SWAPBACK, DROPPING, MATCHING, SHUFFLING
}

public enum TextType {
	Whole=0, OneLine
}

public enum TutorialType {
	Tutorial=0, ToolTipUpperLeft, ToolTipBottomLeft, ToolTipUpperRight, ToolTipBottomRight
}

public enum TutorialPlacement {
	Dialog=0, Tooltip
}
