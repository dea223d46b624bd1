/*
 * Composites matching PNG frames from several folders into one image per frame and writes the
 * results as numbered PNGs. Fuse, run from the component's context menu, first calls Collect to
 * list each subfolder of inputPath and its PNG names in sorted order. FuseRead then loads the file
 * at the same index from every folder and passes the set to FuseTextures. Folders are layered in
 * sorted order, each drawn over the result so far with alpha "over" blending, and SaveTexture
 * names each output by its 1-based frame index.
 */
using UnityEngine;
using System.IO;

public class FuseMaps : MonoBehaviour
{
	public FuseMapsStruct[] fsystem;
	public string inputPath = "./screenshots/";
	public string outputPath = "/../screenshots/";
	public string outputFilename = "output";
	
	
	[System.Serializable]
	public class FuseMapsStruct
	{
		public string path = string.Empty;
		public string[] files = new string[0];
	}
	
	private void Collect()
	{
		string[] paths = Directory.GetDirectories(inputPath);
		// Folders and files are taken in name order (GetFiles gives no order on every file system).
		System.Array.Sort(paths, System.StringComparer.Ordinal);
		fsystem = new FuseMapsStruct[paths.Length];
		for(int i = 0; i < paths.Length; i++)
		{
			fsystem[i] = new FuseMapsStruct();
			fsystem[i].path = paths[i];
			// Files are later matched across folders by array position, that is by name order.
			fsystem[i].files = Directory.GetFiles(paths[i], "*.png");
			System.Array.Sort(fsystem[i].files, System.StringComparer.Ordinal);
			for(int f = 0; f < fsystem[i].files.Length; f++)
			{
				// Only the file name is kept here; FuseRead joins it back to the folder path.
				fsystem[i].files[f] = Path.GetFileName(fsystem[i].files[f]);
			}
		}
	}
	
	private void FuseRead()
	{
		int maxFileCount = 0;
		int categoryCount = fsystem.Length;
		foreach(FuseMapsStruct p in fsystem)
			maxFileCount = Mathf.Max(maxFileCount, p.files.Length);
		
		for(int f = 0; f < maxFileCount; f++)
		{
			Texture2D[] texture = new Texture2D[categoryCount]; 
			for(int t = 0; t < categoryCount; t++)
			{
				string fs = string.Empty;
				string imagePath = fs+fsystem[t].path+"/"+fsystem[t].files[f];
				// LoadImage replaces this placeholder size with the PNG's own dimensions.
				texture[t] = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
				byte[] bytes = File.ReadAllBytes(imagePath);			
				texture[t].LoadImage(bytes);
			}	
			Texture2D fusedTexture = FuseTextures(texture);
			SaveTexture(fusedTexture, f+1);       	
		}
	}
	
	private void SaveTexture(Texture2D t, int f)
	{
		byte[] bytes = t.EncodeToPNG();
		// The frame number is padded to four digits, so frame 7 with the default settings is
		// written as output_0007.png.
		File.WriteAllBytes(Application.dataPath + outputPath + outputFilename+"_"+f.ToString("0000")+".png", bytes);	
	}
	
	private Color RGB(Color c)
	{
		return new Color(c.r, c.g, c.b, 1.0f);
	}
	
	private Texture2D FuseTextures(Texture2D[] textures)
	{
		Color[] basePixels = new Color[textures[0].width * textures[0].height]; 
		for(int p = 0; p < basePixels.Length; p++)
			basePixels[p] = new Color(0,0,0,0);
		
		for(int j = 0; j<textures.Length; j++)
		{
			Color[] mixPixels = textures[j].GetPixels();
			
			for(int i = 0; i < basePixels.Length; i++)
			{
				Color a = mixPixels[i];
				Color b = basePixels[i];
				
				
				
				// This is the combined alpha of the new layer a over the accumulated result b. For
				// example, a.a = 0.5 over b.a = 0.5 gives 0.5 + 0.5 * 0.5 = 0.75.
				float base_a = a.a + b.a*(1-a.a);
				
				
				// Each color is weighted by its share of the coverage and divided by the combined
				// alpha, which keeps the color unpremultiplied. When both alphas are 0, the pixel
				// stays transparent black instead of dividing by zero.
				basePixels[i] = base_a > 0 ? (RGB(a)*a.a + RGB(b)*b.a*(1-a.a))  /base_a : new Color(0,0,0,0);
				basePixels[i].a = base_a;
			}
		}
		
		Texture2D t = new Texture2D(textures[0].width, textures[0].height, TextureFormat.ARGB32, false);
		t.SetPixels(basePixels);
		t.Apply();
		return t;
	}
	
	[ContextMenu("Fuse Maps")]
	private void Fuse()
	{
		Collect();
		FuseRead();
	}
}
