/*
 * Four lightning animation modes, with None as the zero default.
 */
namespace DigitalRuby.LightningBolt {
	public enum LightningBoltAnimationMode {
		None=0, Random, Loop, PingPong
	}
}
