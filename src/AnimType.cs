/// <summary>
/// Twelve animation kinds, numbered from zero in the order listed.
/// </summary>
public enum AnimType { SWAP, VIBRATE, SHAKE, ERASE, ERASETILE, DROP, APPEARDROP, HINT, ROTATE, ANIMATION, SHUFFLE, GOALELIXIR }
