/*
 * Registers the first started instance as InfoSingleton's extension target.
 */
using UnityEngine;

public class InfoExtendable : MonoBehaviour {
	public virtual void Start() {
		if(InfoSingleton.Instance._extendable == null) {
			InfoSingleton.Instance._extendable = this;
		}
	}
}
