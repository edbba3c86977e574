/*
 * Runs a sliding panel switcher: each control element selects the item container with the same
 * index. Selecting slides every container sideways so the chosen one sits at x 0, and recolors the
 * controls. A static flag set before the scene loads can swap the first two panels and their
 * labels once at Start.
 */
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.View;
using System.Collections.Generic;
using UnityEngine;

public class InstControl : MonoBehaviour {
	public List<GameObject> _itemContainers;
	public List<GameObject> _ctrlElements;
	
	/// <summary>
	/// Starts at -1 so that setting 0 in Start gets past the equality check and lays out the
	/// panels.
	/// </summary>
	private int _selected = -1;
	public int Selected {
		get {
			return _selected;
		}
		set {
			// Same value, negative or past the container count: the call is ignored.
			if(_selected == value || value >= _itemContainers.Count || value < 0) {
				return;
			}
			_selected = value;
			SelectContainerI(_selected);
		}
	}

	/// <summary>
	/// Read and cleared by the next InstControl to start, so the swap happens once.
	/// </summary>
	public static bool sSwapPanels = false;
	void Start () {
		//check swap
		if(sSwapPanels) {
			SwapPanels();
			sSwapPanels = false;
		}
		Selected = 0;
	}
	/// <summary>
	/// Swaps the first two control labels' keys, the first two list entries and their x positions,
	/// leaving y and z alone.
	/// </summary>
	private void	SwapPanels() {
		LocalizedLabel l0 = _ctrlElements[0].GetComponentInChildren<LocalizedLabel>();
		LocalizedLabel l1 = _ctrlElements[1].GetComponentInChildren<LocalizedLabel>();
		string t0 = l0.Key;
		l0.Key = l1.Key;
		l1.Key = t0;
		
		GameObject go0 = _itemContainers[0];
		_itemContainers[0] = _itemContainers[1];
		_itemContainers[1] = go0;
		
		Vector3 p0 = _itemContainers[0].transform.position;
		Vector3 p1 = _itemContainers[1].transform.position;
		float pf0 = p0.x;
		p0.x = p1.x;
		p1.x = pf0;
		
		_itemContainers[0].transform.position = p0;
		_itemContainers[1].transform.position = p1;
		
	}
	
	/// <summary>
	/// Uses the same index for both lists, matching the sender to a control element.
	/// </summary>
	public void SelectContainer(tk2dUIItem sender) {
		for (int i = 0; i < _itemContainers.Count; i++) {
			if(_ctrlElements[i] == sender.gameObject) {
				Selected = i;
			}
		}
	}
	public void SelectContainer01() {
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
		Selected = 0;
	}
	public void SelectContainer02() {
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
		Selected = 1;
	}
	public void SelectContainer03() {
		AudioManager.Instance.PlayAudioFromResource("Sounds/OVERALL - button tap");
		Selected = 2;
	}
	
	void SelectContainerI(int cont) {		
		float dist = InfoSingleton.Instance._contentSpacing;
		for (int i = 0; i < _itemContainers.Count; i++) {
			// With _contentSpacing 1.5 and cont 1, containers 0, 1 and 2 go to local x -1.5, 0 and
			// 1.5, tweened over half a second.
			Vector3 v = new Vector3((i - cont) * dist, -0.4f, 1);
			iTween.MoveTo(_itemContainers[i], iTween.Hash("position", v, "islocal", true, "time", 0.5f));
		}
		for (int i = 0; i < _ctrlElements.Count; i++) {
			InternalUpdateColors(_ctrlElements[i].transform, i == cont);
		}
	}
	
	/// <summary>
	/// Recursively colors every text mesh and sprite under the control. Any object named "Stroke"
	/// always keeps the selected color.
	/// </summary>
	private void InternalUpdateColors(Transform t, bool selected) {
		tk2dTextMesh mesh = t.GetComponent<tk2dTextMesh>();
		if(mesh) {
			mesh.color = selected ? InfoSingleton.Instance._colCtrlTextSelected : InfoSingleton.Instance._colCtrlTextDeSelected;
			InfoSingleton.Instance._fntCtrlText.UpdateLabel(mesh);
		}
		
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();
		if(sprite) {
			sprite.color = selected ?InfoSingleton.Instance._colCtrlSelected : InfoSingleton.Instance._colCtrlDeSelected;
			if(t.name == "Stroke") {
				sprite.color = InfoSingleton.Instance._colCtrlSelected;
			}
		}
		
		for (int i = 0; i < t.childCount; i++) {
			Transform trans = t.GetChild(i);
			InternalUpdateColors(trans, selected);
		}
	}

}
