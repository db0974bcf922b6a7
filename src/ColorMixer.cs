/*
 * Lets three sliders set an RGB colour on the last material of each listed renderer, and stores it
 * as raw floats in a file named after the first renderer's transform. Awake caches those materials
 * and then calls LoadColor. LoadColor writes the file from the current values if it does not
 * exist, reads it back, pushes the values into the child sliders named R, G and B, and recolours
 * the materials. Each slider callback changes one channel, then recolours and saves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class ColorMixer : MonoBehaviour {
	public MeshRenderer[] bodyMaterial;
	private Material[] colorisableMaterial;
	string saveBasePath;
	void SaveColor()
	{
		// Twelve bytes hold R, G and B as 4-byte floats in memory order, the layout read by
		// LoadColor and ColorLoader.
		byte[] newData = new byte[12];
		float[] floats = new float[] {R, G, B};
		System.Buffer.BlockCopy (floats, 0, newData, 0, newData.Length);
		File.WriteAllBytes (Path.Combine (saveBasePath, bodyMaterial [0].transform.name), newData);
	}
	void LoadColor()
	{

		if (!File.Exists (Path.Combine (saveBasePath, bodyMaterial [0].transform.name)))
			SaveColor ();

		byte[] data = File.ReadAllBytes (Path.Combine (saveBasePath, bodyMaterial [0].transform.name));
		float[] floats = new float[data.Length / 4];
		System.Buffer.BlockCopy (data, 0, floats, 0, data.Length);
		R = floats [0];
		G = floats [1];
		B = floats [2];
		this.transform.FindChild ("R").GetComponent<Slider> ().value = R;
		this.transform.FindChild ("G").GetComponent<Slider> ().value = G;
		this.transform.FindChild ("B").GetComponent<Slider> ().value = B;
		UpdateMaterial ();
	}
	void Awake () {
		saveBasePath = Application.persistentDataPath;
		
		Debug.Log (saveBasePath);
		colorisableMaterial = new Material[bodyMaterial.Length];
		for (int i = 0; i < bodyMaterial.Length; i++)
			colorisableMaterial [i] = bodyMaterial [i].materials [bodyMaterial [i].materials.Length - 1];
		LoadColor ();
	}

	float R, G, B;

	public void slider_R(float val)
	{
		R = val;
		UpdateMaterial ();
	}
	
	public void slider_G(float val)
	{
		G = val;
		UpdateMaterial ();
	}
	
	public void slider_B(float val)
	{
		B = val;
		UpdateMaterial ();
	}
	
	private void UpdateMaterial()
	{
		for (int i = 0; i < colorisableMaterial.Length; i++) {
			colorisableMaterial [i].SetColor ("_Color", new Color (R, G, B, colorisableMaterial [i].color.a));
			SaveColor();
		}
	}
}
