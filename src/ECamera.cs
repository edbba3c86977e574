/*
 * Serializable holder pairing a Camera with a GUI-camera flag.
 */
using UnityEngine;
using System;

[Serializable]
public class ECamera {
	public Camera camera;
	public bool guiCamera;

	public ECamera(Camera cam, bool gui){
		camera = cam;
		guiCamera = gui;
	}
}
