// Stand-in for the bundled particle asset's MouseFollow script (absent here): keeps its object on
// the object it follows.
using UnityEngine;

namespace BrateLor.ParticleSystems.Demos {

	public class MouseFollow : MonoBehaviour {

		public GameObject objectFollow;

		void Update () {
			if (objectFollow != null) {
				transform.position = objectFollow.transform.position;
			}
		}
	}
}
