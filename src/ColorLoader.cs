/*
 * Reads three floats saved in persistent data under the first renderer's transform name. It
 * applies them as the RGB colour of the last material on each listed renderer, and each material
 * keeps its own alpha.
 */
using UnityEngine;
using System.IO;

public class ColorLoader : MonoBehaviour {


	// Use this for initialization
	void Start () {
		saveBasePath = Application.persistentDataPath;
		colorisableMaterial = new Material[bodyMaterial.Length];
		for (int i = 0; i < bodyMaterial.Length; i++)
			colorisableMaterial [i] = bodyMaterial [i].materials [bodyMaterial [i].materials.Length - 1];
		// The bytes are reinterpreted as 4-byte floats in the layout ColorMixer writes, so twelve
		// bytes give R, G and B in that order.
		byte[] data = File.ReadAllBytes (Path.Combine (saveBasePath, bodyMaterial [0].transform.name));
		float[] floats = new float[data.Length / 4];
		System.Buffer.BlockCopy (data, 0, floats, 0, data.Length);
		R = floats [0];
		G = floats [1];
		B = floats [2];
		UpdateMaterial ();
	}
	
	private void UpdateMaterial()
	{
		for (int i = 0; i < colorisableMaterial.Length; i++) {
			colorisableMaterial [i].SetColor ("_Color", new Color (R, G, B, colorisableMaterial [i].color.a));
		}
	}

	public MeshRenderer[] bodyMaterial;
	private Material[] colorisableMaterial;
	private string saveBasePath;
	private float R, G, B;
}
