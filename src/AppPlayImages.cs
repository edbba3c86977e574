/*
 * Registry of template images by id: templates are parented here, placed at this object's position
 * and deactivated, and GetImageInstance returns a fresh clone at that position. Init must run
 * before AddImage, and an unknown id logs an error and returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalvanor.Thylacine.Commons.Util;

public class AppPlayImages : MonoBehaviour {
	
	private Dictionary<int, GameObject> _images;

	public void Init(int numImages) {
		_images = new Dictionary<int, GameObject>(numImages);
	}

	public void AddImage(int id, GameObject image) {
		_images.Add(id, image);
		image.AddComponent<ObscurableObjects>();
		image.transform.parent = transform;
		image.transform.position = this.transform.position;
		image.SetActive(false);
	}

	public GameObject GetImageInstance(int id) {
		GameObject g;
		if(_images.TryGetValue(id, out g)) {
			return (GameObject)Instantiate(g, transform.position, Quaternion.identity);
		}
		else { 
			Debug.LogError(" - - image id " + id + " does not exist");
			return null;
		}
	}
}
