/*
 * Three enums for camera shake: the amplitude curve shape, the amplitude-over-distance curve, and
 * the shaken target.
 */
namespace BrateLor.ParticleSystems.Demos {
	public enum CameraShakeAmplitudeCurve {
		Constant=0, FadeInOut25, FadeInOut50, FadeInOut75
	}

	public enum CameraShakeAmplitudeOverDistanceCurve {
		Constant=0, LinearFadeIn, LinearFadeOut
	}

	public enum CameraShakeTarget {
		Position=0, Rotation
	}
}
