// Stand-in for the bundled lightning asset's LightningBoltScript (absent here): keeps the bolt's
// end position; nothing is drawn.
using UnityEngine;

namespace DigitalRuby.LightningBolt {

	public class LightningBoltScript : MonoBehaviour {

		public Vector3 EndPosition;
	}
}
