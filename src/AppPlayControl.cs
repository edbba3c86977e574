/*
 * Runs a swipeable slideshow of animated frames loaded from a JSON text asset, with a row of
 * navigation dots, a description label and play, skip and start buttons. Start anchors the
 * camera-bound objects, parses the JSON into AppPlayImages templates and an AppPlayFrames
 * sequence, builds one dot per reachable frame, then shows frame 0. After every frame change
 * UpdateFrame reads the static _fieldText that the newly shown AppPlayFrame wrote, so showing a
 * frame must come before updating the UI. Swipes on this object's collider, dot presses and the
 * buttons all go through AppPlayFrames, and destroying the object fires _callback and removes its
 * camera.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Jalvanor.Thylacine.Commons.Managers;
using Jalvanor.Thylacine.Commons.Util;
using Jalvanor.Thylacine.Commons.View;

public class AppPlayControl : MonoBehaviour
{
	public TextAsset _textFile;
	public Camera _camera;
	public GameObject _frameContainer;
	public GameObject _dotParent;
	public GameObject _dotPrototype;
	public GameObject _back;
	public AppPlayImages _imageContainer;
	public GameObject _stroke;
	public tk2dSprite _playBtn;
	public LocalizedLabel _label;
	public GameObject _textBackground;
	public tk2dUIItem _startGameBtn;
	public tk2dUIItem _skipBtn;
	/// <summary>
	/// When true, the last frame is an end screen with a start button and skip is enabled; when
	/// false, navigation never moves onto the last frame.
	/// </summary>
	public bool _showGameStart = true;
	public int _tk2dLayerIndex = 8;
	public Color _backColor = Color.black;
	public tk2dCameraAnchor[] _cameraAnchorObjects;
	public Transform[] _strokeObjects;

	/// <summary>
	/// Raised from OnDestroy, which runs after PlayPressed on the end screen or SkipPressed
	/// destroys this object.
	/// </summary>
	public event AppPlayCallback _callback;
	
	/// <summary>
	/// World x of the touch ray origin when the current touch began; compared with the release
	/// position to detect a horizontal swipe.
	/// </summary>
	private float _touchStart;
	private List<GameObject> _dots = new List<GameObject>();
	private AppPlayFrames _appPlayFrames;
	/// <summary>
	/// Written by AppPlayFrame.Show with the shown frame's description and read by UpdateFrame as
	/// the label key.
	/// </summary>
	public static string _fieldText;
	/// <summary>
	/// Minimum horizontal travel, in world units, for a touch to count as a swipe.
	/// </summary>
	public float _minMove = 1f;

	// Use this for initialization
	protected void Start() {
		// Order matters: ParseData fills _appPlayFrames, which SpreadDots needs for its dot count
		// and SetFirstImage needs in order to show frame 0.
		AnchorObjects();
		ParseData();
		SpreadDots();

		// handle start game
		if ( _showGameStart )
		{
			_skipBtn.gameObject.SetActive(true);
			tk2dTextMesh txt = _skipBtn.GetComponentInChildren<tk2dTextMesh>();
			if ( txt ) {
				InfoSingleton.Instance._fntSkipText.UpdateLabel( txt );
				txt.color = InfoSingleton.Instance._colBase;
			}
		}
		else
		{
			_skipBtn.gameObject.SetActive(false);
		}

		_back.gameObject.layer = _tk2dLayerIndex;
		_back.renderer.material.color = _backColor;

		_playBtn.color = InfoSingleton.Instance._colAccent;
		
		SetFirstImage();
		// The prototype is hidden only after SpreadDots has cloned it, so the clones start active
		// while the template itself stays out of view.
		_dotPrototype.SetActive(false);
	}
	
	protected void Update () {
		FitStroke();

		// touch update
		if(Input.touchCount > 0) {
			Touch touch = Input.GetTouch(0);
			if(touch.phase == TouchPhase.Began) {
				Ray tr = _camera.ScreenPointToRay(touch.position);
				_touchStart = tr.origin.x;
			}
			else if(touch.phase == TouchPhase.Ended) {
				Ray tr = _camera.ScreenPointToRay(Input.mousePosition);
				// A negative difference means the finger moved left, which advances; a positive
				// one goes back. Example: start x 5 and end x 3 with _minMove 1 gives -2, so
				// NextImage runs. A swipe only counts when the ray at release hits this object's
				// own collider.
				float touchDiff = tr.origin.x - _touchStart; 
				RaycastHit hit;
				if(Physics.Raycast(tr, out hit, 100000)) {
					if(hit.collider == this.collider) {
						if(touchDiff < 0 && Mathf.Abs(touchDiff) > _minMove) {
							NextImage();
						}
						else if(touchDiff > 0 && Mathf.Abs(touchDiff) > _minMove) {
							PreviousImage();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Fires the callback before teardown, destroys the camera object, then asks Unity to unload
	/// assets that nothing references anymore.
	/// </summary>
	protected void OnDestroy() {
		if(_callback != null)
			_callback();
		Destroy(_camera.gameObject);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Expects a root with an images array of imgid and path entries and a frames array. Each frame
	/// has descr, sound, an optional animationType, an images list placing clones under an animid,
	/// and an animations list targeting those animids. Images are registered first because a
	/// frame's AddImage clones templates by imgid.
	/// </summary>
	public void ParseData() {
		JSONNode imagesContainer = JSON.Parse(_textFile.text)["images"];
		_imageContainer.Init(imagesContainer.Count);
		for (int i = 0; i < imagesContainer.Count; i++)
		{
			_imageContainer.AddImage(imagesContainer[i]["imgid"].AsInt, ResourceManager.GetTk2SpriteFromResources((string) imagesContainer[i]["path"]));
		}

		JSONNode framesContainer = JSON.Parse( _textFile.text )["frames"];
		_appPlayFrames = new AppPlayFrames(framesContainer.Count, _imageContainer);
		for (int frameIndex = 0; frameIndex < framesContainer.Count; frameIndex++)
		{
			// Each frame gets its own empty parent under _frameContainer, so hiding that parent
			// hides every image of the frame.
			GameObject parent = new GameObject("frame"+frameIndex);
			parent.transform.parent = _frameContainer.transform;
			parent.transform.localPosition = Vector3.zero;

			AppPlayLoopType loopType = AppPlayLoopType.None;
			// Any animationType other than loop leaves the type at None.
			if(framesContainer[frameIndex]["animationType"] == "loop")
				loopType = AppPlayLoopType.Loop;
			
			// index is the new frame's position and addresses it in the AddImage and AddAnimation
			// calls below.
			int index = _appPlayFrames.AddFrame(parent, framesContainer[frameIndex]["descr"], framesContainer[frameIndex]["sound"], loopType);

			// Add images to frame
			JSONNode imagesToAnimateContainer = framesContainer[frameIndex]["images"];
			for(int imageIndex = 0; imageIndex < imagesToAnimateContainer.Count; imageIndex++)
			{
				int animid = imagesToAnimateContainer[imageIndex]["animid"].AsInt;
				int imgid = imagesToAnimateContainer[imageIndex]["imgid"].AsInt;				
				// Defaults are kept when a key is absent: the origin, no rotation, unit scale and
				// opaque white.
				Vector3 position = Vector3.zero;
				Vector3 rotation = Vector3.zero;
				Vector3 scale = Vector3.one;
				Vector4 color = new Vector4(1,1,1,1);

				if(imagesToAnimateContainer[imageIndex]["position"] != null) {
					position = VectorFromNode(imagesToAnimateContainer[imageIndex]["position"]);
				}
				
				if(imagesToAnimateContainer[imageIndex]["rotation"] != null) {
					rotation = VectorFromNode(imagesToAnimateContainer[imageIndex]["rotation"]);
				}
				
				if(imagesToAnimateContainer[imageIndex]["scale"] != null) {
					scale = VectorFromNode(imagesToAnimateContainer[imageIndex]["scale"]);
				}
								
				if(imagesToAnimateContainer[imageIndex]["color"] != null) {
					color = Vector4FromNode(imagesToAnimateContainer[imageIndex]["color"]);
				}
				
				_appPlayFrames.AddImage(index, imgid, animid, position, rotation, scale, color);
			}
			
			// Add animations to frame
			JSONNode animationsContainer = framesContainer[frameIndex]["animations"];
			for(int animIndex = 0; animIndex < animationsContainer.Count; animIndex++)
			{
				int animid = animationsContainer[animIndex]["animid"].AsInt;
				float delay = animationsContainer[animIndex]["delay"].AsFloat;
				float duration = animationsContainer[animIndex]["time"].AsFloat;
				// A null target means that property is not animated; AppPlayFrame starts a tween
				// only for the targets that are present.
				Vector3? toPos = null;
				Vector3? toRot = null;
				Vector3? toScale = null;
				Vector4? toColor = null;
				

				if(animationsContainer[animIndex]["translateTo"] != null) {
					toPos = VectorFromNode(animationsContainer[animIndex]["translateTo"]);
				}
				
				if(animationsContainer[animIndex]["rotateTo"] != null) {
					toRot = VectorFromNode(animationsContainer[animIndex]["rotateTo"]);
				}
				
				if(animationsContainer[animIndex]["scaleTo"] != null) {
					toScale =  VectorFromNode(animationsContainer[animIndex]["scaleTo"]);
				}

				if(animationsContainer[animIndex]["colorTo"] != null) {
					toColor =  Vector4FromNode(animationsContainer[animIndex]["colorTo"]);
				}
				
				_appPlayFrames.AddAnimation(index, animid, delay, duration, toPos, toRot, toScale, toColor);
			}
		}
	}
	
	private Vector3 VectorFromNode(SimpleJSON.JSONNode node) {
		Vector3 v = Vector3.zero;
		v.x = node["x"].AsFloat;
		v.y = node["y"].AsFloat;
		v.z = node["z"].AsFloat;
		return v;
	}
	
    /// <summary>
    /// The r, g, b and a keys land in x, y, z and w, which AppPlayFrame later turns back into a
    /// Color.
    /// </summary>
    private Vector4 Vector4FromNode(SimpleJSON.JSONNode node) {
		Vector4 v = Vector3.zero;
		v.x = node["r"].AsFloat;
		v.y = node["g"].AsFloat;
		v.z = node["b"].AsFloat;
        v.w = node["a"].AsFloat;
		return v;
	}

	/// <summary>
	/// On the last frame with the end screen enabled, this acts as the start action and destroys
	/// the object, which triggers OnDestroy; otherwise it starts the current frame's audio unless
	/// that audio is already playing.
	/// </summary>
	public void PlayPressed() {
		if(_showGameStart && _appPlayFrames.IsLast) {
			Destroy(this.gameObject);
			return;
		}

		_appPlayFrames.PlayCurrentFrame();
	}
	
	public void SkipPressed() {
		if(_showGameStart)
			Destroy(this.gameObject);
	}
		
	/// <summary>
	/// Dots are named by their index in SpreadDots, so the name parses back to the frame to show.
	/// </summary>
	public void DotPressed(tk2dUIItem sender) {
		_appPlayFrames.ShowFrame(int.Parse(sender.name));
		UpdateFrame();
	}
	
	/// <summary>
	/// _activeFrame is already 0 here, so ShowFrame hides and reshows frame 0, which also starts
	/// its animation.
	/// </summary>
	private void SetFirstImage() {
		_appPlayFrames.ShowFrame( 0 );
		UpdateFrame();
	}
		
	private void NextImage() {
		// Passing _showGameStart stops the advance before the last frame when the end screen is
		// disabled.
		_appPlayFrames.NextFrame(_showGameStart);
		UpdateFrame();
	}
	
	private void PreviousImage() {
		_appPlayFrames.PreviousFrame();
		UpdateFrame();
	}
		
	private void AnchorObjects() {
		foreach(tk2dCameraAnchor anchor in _cameraAnchorObjects)
			anchor.AnchorCamera = _camera;
	}
	
	/// <summary>
	/// Relies on ShowFrame having just set _fieldText to the shown frame's description.
	/// </summary>
	private void UpdateFrame() {
		// set the text label
		_label.Key = _fieldText;
		InfoSingleton.Instance._fntAppPlayText.UpdateLabel(_label.Label);
		_label.Label.color = InfoSingleton.Instance._colBase;
		
		// adjust text background position
		Bounds textBounds = _label.Label.GetEstimatedMeshBoundsForString(_label.Text);
		// The background is placed on y at the estimated height of the current text plus
		// _textBgOffset, so longer text moves it further.
		float offset = textBounds.size.y + InfoSingleton.Instance._textBgOffset;
		_textBackground.transform.localPosition = new Vector3(0, offset, 0);
		
		// update the dots sprite color
		foreach(GameObject go in _dots)
			go.GetComponent<tk2dSprite>().color = InfoSingleton.Instance._colBase;
		// Indexed by frame number, which matches the dot names set in SpreadDots.
		_dots[_appPlayFrames.CurrentFrame].GetComponent<tk2dSprite>().color = InfoSingleton.Instance._colAccent;
		
		// if last image, there are diferent btns
		if(_showGameStart && _appPlayFrames.IsLast) {
			_startGameBtn.gameObject.SetActive(true);
			_playBtn.gameObject.SetActive(false);
			_label.transform.parent.gameObject.SetActive(false);
		}
		else {
			_startGameBtn.gameObject.SetActive(false);
			_playBtn.gameObject.SetActive(true);
			_label.transform.parent.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The collider is sized to the sprite's rendered bounds so the whole dot can be tapped, and
	/// releasing the dot calls DotPressed.
	/// </summary>
	private GameObject CreateDot() {
		GameObject dot = (GameObject)Instantiate(_dotPrototype);
		
		// setup collision size
		BoxCollider b = dot.GetComponent<BoxCollider>();
		b.size = dot.renderer.bounds.size;
		
		// setup callback
		tk2dUIItem uiItem = dot.GetComponent<tk2dUIItem>();
		uiItem.OnReleaseUIItem += DotPressed;
		
		// setup layer
		dot.layer = _tk2dLayerIndex;
		
		dot.GetComponent<tk2dSprite>().color = InfoSingleton.Instance._colBase;
		return dot;
	}
	
	private void SpreadDots() {
		int dotCount = _appPlayFrames.FrameCount;
		// Without the end screen the last frame is never reached, so it gets no dot.
		if (!_showGameStart) dotCount--;
		
		// create dots
		for(int i = 0; i < dotCount; i++) {
			GameObject d = CreateDot();
			d.transform.parent = _dotParent.transform;
			d.transform.localPosition = Vector3.zero;
			d.name = i.ToString();
			
			_dots.Add(d);
		}
		
		// calculate spacing and dot width
		float dotWidth = _dots[0].renderer.bounds.size.y;
		float offset = dotWidth * InfoSingleton.Instance._navigatorSpacing;
		float totalWidth = _dots.Count * dotWidth + (_dots.Count-1) * offset;
		
		// position dots in space
		for(int i = 0; i < _dots.Count; i++) {
			Vector3 pos = _dots[i].transform.position;
			// This spreads the dots from -total/2 to +total/2; a single dot stays in the middle.
			pos.x += Mathf.Lerp(-totalWidth/2, totalWidth/2, _dots.Count > 1 ? i/(_dots.Count-1f) : 0.5f);
			_dots[i].transform.position = pos;
		}
	}
		
	/// <summary>
	/// Runs every frame. xmin and ymin end up holding the largest positive local x and y among
	/// _strokeObjects, and these become half-extents, so each scale axis is twice that value plus
	/// _strokeWidth. Example: a largest x of 3, a largest y of 2 and a width of 0.5 give a scale of
	/// (6.5, 4.5, 2).
	/// </summary>
	private void FitStroke() {
		
		float xmin = 0;
		float ymin = 0;
		float xmax = 0;
		float ymax = 0;
		
		// calculate min and max points
		foreach(Transform t in _strokeObjects) {
			Vector3 localPos = t.localPosition;
			
			if(localPos.x > xmin)
				xmin = localPos.x;
			else if (localPos.x < xmax)
				xmax = localPos.x;
			
			if(localPos.y > ymin)
				ymin = localPos.y;
			else if(localPos.y < ymax)
				ymax = localPos.y;
		}
		
		// expand the center to fit all objects
		Vector3 extents = new Vector3(xmin, ymin, 1);
		Bounds strokeBounds = new Bounds();
		strokeBounds.center = _stroke.transform.position;
		strokeBounds.extents = extents;
		float offset = InfoSingleton.Instance._strokeWidth;
		Vector3 targetScale = strokeBounds.size + new Vector3(offset, offset, 0);
		_stroke.transform.localScale = targetScale;
		_stroke.renderer.material.color = InfoSingleton.Instance._colAccent;
	}
}
