/*
 * Sets the renderer's first material texture to the decal indexed by the first saved byte.
 */
using UnityEngine;
using System.IO;

public class DecalLoader : MonoBehaviour {

	public Texture[] decals;
	public MeshRenderer toApply;
	void Awake()
	{
		toApply.materials [0].mainTexture = decals[File.ReadAllBytes (Path.Combine (Application.persistentDataPath, "decal.bin")) [0]];
	}
}
