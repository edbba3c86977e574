/*
 * Keeps the ordered list of frames and the index of the one shown, and the controller switches,
 * shows and plays frames through it. ShowFrame ignores out-of-range indexes, hides the current
 * frame and shows the new one, so PreviousFrame at 0 and NextFrame at the end do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppPlayFrames {
	private AppPlayImages _imageContainer;
	private List<AppPlayFrame> _frames;
	private int _activeFrame;

	public int FrameCount { get { return _frames.Count; } }
	public int CurrentFrame { get { return _activeFrame; } }
	public bool IsLast { get { return _activeFrame == _frames.Count - 1; } }

	public AppPlayFrames(int numFrames, AppPlayImages imageContainer) {
		_imageContainer = imageContainer;
		_frames = new List<AppPlayFrame>(numFrames);
	}
	
	public int AddFrame(GameObject parent, string description, string audioPath, AppPlayLoopType loopType) {
		AppPlayFrame af = new AppPlayFrame(_imageContainer, parent, description, audioPath, loopType);
		_frames.Add( af );
		// The new frame is always appended last, so this equals Count - 1.
		return _frames.IndexOf(af);
	}
	
	public void AddImage(int index, int imageid, int animid, Vector3 position, Vector3 rotation, Vector3 scale, Vector4 color) {
		// Indexes past the end are ignored without error.
		if(index >= _frames.Count) return;
		_frames[index].AddImage(imageid, animid, position, rotation, scale, color);
	}

	public void AddAnimation(int index, int id, float delay, float time, Vector3? toPosition, Vector3? toRotation, Vector3? toScale, Vector4? toColor) {
		if(index >= _frames.Count) return;
		_frames[index].AddAnimation(id, delay, time, toPosition, toRotation, toScale, toColor);
	}
	
	public void NextFrame(bool showLast = true) {
		if(showLast) {
			ShowFrame(_activeFrame + 1);
		}
		// do not show last image
		else {
			// Example with 5 frames: from frame 3 the next frame would be the last, index 4, so
			// the move is refused.
			if(_activeFrame + 1 != _frames.Count-1) {
				ShowFrame(_activeFrame + 1);
			}
		}
	}
	
	public void PreviousFrame() {
		ShowFrame(_activeFrame - 1);
	}
	
	public void ShowFrame(int index) {
		if(index < 0 || index >= _frames.Count) return;
		
		_frames[_activeFrame].Hide();
		_activeFrame = index;
		_frames[_activeFrame].ResetStartPositions();
		_frames[_activeFrame].Show();
	}
	
	public void PlayCurrentFrame() {
		if(!_frames[_activeFrame].IsPlaying)
			_frames[_activeFrame].Play();
	}
}
