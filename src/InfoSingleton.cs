/*
 * Holds shared theme settings (colors, fonts, spacing) in a scene-wide singleton and forwards
 * named actions to an optional extension component.
 */
using UnityEngine;

[System.Serializable]
public class FontData {
	public tk2dFontData _fntData;
	public float _scale = 1;
	public Vector3 Scale {
		get {
			return new Vector3(_scale, _scale, _scale);
		}
	}
	/// <summary>
	/// Sets the label's font and applies _scale evenly on all three axes.
	/// </summary>
	public void UpdateLabel(tk2dTextMesh lbl) {
		lbl.font = _fntData;
		lbl.scale = Scale;
	}
}

public class InfoSingleton : MonoBehaviour {
	private static InfoSingleton _infoSingleton = null;
	public static InfoSingleton Instance {
		get {
			return _infoSingleton;
		}
	}
	
	public Color _colBase;
	public Color _colAccent;
	public Color _colCtrlSelected;
	public Color _colCtrlDeSelected;
	public Color _colCtrlTextSelected;
	public Color _colCtrlTextDeSelected;
	public Color _colItem;
	public Color _colItemText;
	public Color _colDescText;
	
	public FontData _fntCtrlText;
	public FontData _fntItemText;
	public FontData _fntDescText;
	public FontData _fntAppPlayText;
	public FontData _fntSkipText;
	public InfoExtendable _extendable;
	
	public float _contentWidth = 1.4f;
	public float _contentSpacing = 1.5f;
	public Vector2 _spacing = new Vector2(0.02f, 0.02f);
	public float _navigatorSpacing = 0.02f;
	public float _strokeWidth = 0.01f;
	public float _textBgOffset = 0.02f;

	/// <summary>
	/// The first instance to wake becomes Instance and any later one destroys its own GameObject.
	/// AppManager is initialized before that check.
	/// </summary>
	private void Awake() {
		AppManager.Singleton.Init();
		if(_infoSingleton != null) {
			Destroy(gameObject);
		} else {
			_infoSingleton = this;
		}
	}
	
	/// <summary>
	/// Clears Instance only if this object holds it, so a destroyed duplicate leaves the live one
	/// registered.
	/// </summary>
	private void OnDestroy() {
		if(_infoSingleton == this) {
			_infoSingleton = null;
		}
	}
	
	/// <summary>
	/// Does nothing when no extension is registered; otherwise it calls the named method on the
	/// extension through Unity's Invoke with no delay.
	/// </summary>
	public void InvokeExtension(string method) {
		if(_extendable == null) {
			return;
		}
		_extendable.Invoke(method, 0);
	}
}
