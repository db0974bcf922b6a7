/*
 * Cycles through decals with wraparound, shows the chosen sprite on this Image and applies the
 * texture at the same index to a renderer. The index is saved as one byte in decal.bin. Start
 * loads the saved index, creating the file with index 0 when it is missing, and then refreshes.
 * The sprite and texture arrays are indexed together.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class DecalSelector : MonoBehaviour {
	public Sprite[] decals;
	public Texture[] decalTextures;
	public MeshRenderer decalRenderer;
	private int currDecalID;
	
	private Image display;
	
	// Use this for initialization
	void Start () {
		display = GetComponent<Image> ();
		LoadDecal ();
		RefreshDisplay ();
	}
	private void RefreshDisplay()
	{
		display.sprite = decals [currDecalID];
		UpdateDecalMaterial ();
		SaveDecal ();
	}
	public void NextDecal()
	{
		currDecalID ++;
		// Past the last decal the index wraps to 0; with 4 decals, 3 becomes 0.
		if (currDecalID > decals.Length -1)
			currDecalID = 0;
		RefreshDisplay ();
	}
	public void PrevDecal()
	{
		currDecalID --;
		if (currDecalID < 0)
			currDecalID = decals.Length-1;
		RefreshDisplay ();
	}

	private void SaveDecal()
	{
		// The cast keeps only the low eight bits; DecalLoader reads this byte as its texture
		// index.
		File.WriteAllBytes (Path.Combine (Application.persistentDataPath, "decal.bin"), new byte[]{(byte)currDecalID});
	}
	
	private void LoadDecal()
	{
		if (!File.Exists(Path.Combine(Application.persistentDataPath, "decal.bin")))
			SaveDecal();
		currDecalID = File.ReadAllBytes (Path.Combine (Application.persistentDataPath, "decal.bin")) [0];
	}
	private void UpdateDecalMaterial()
	{
		decalRenderer.materials [0].mainTexture = decalTextures [currDecalID];
	}
}
