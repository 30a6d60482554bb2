/*
 * Empty abstract base; its protected constructor means only subclasses can be created.
 */
using UnityEngine;

namespace Assets.Scripts.GUI {
	public abstract class Screen {
	
		protected Screen() {
			
		}
	}
}
