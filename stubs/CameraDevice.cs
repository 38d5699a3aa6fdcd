// Stand-in for Vuforia's CameraDevice: the phone camera's torch, written to the console.
using System;

public class CameraDevice {
	public static CameraDevice Instance = new CameraDevice();
	// Whether the device has a torch; a caller sets it false to have the torch refused.
	public bool hasTorch = true;

	public bool SetFlashTorchMode(bool on) {
		Console.WriteLine(on ? "Torch on" : "Torch off");
		return hasTorch;
	}
}
