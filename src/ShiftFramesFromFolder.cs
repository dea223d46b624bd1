using UnityEngine;
using System.IO;
public class ShiftFramesFromFolder : MonoBehaviour {
    public int shift;
	public string path = "./screenshots/";
	public string basename= "_screenshot";

	[ContextMenu("Shift Folder")]
	void ShiftFolder () {
		string _folderPath=path;
		string[] files = Directory.GetFiles(_folderPath,"*.png");
		// Frames are taken in name order (GetFiles gives no order on every file system).
		System.Array.Sort(files, System.StringComparer.Ordinal);
		// Every frame is first moved aside, so that no new name is still held by a frame not yet moved.
		for(int i=0;i<files.Length;i++){
			File.Move(files[i],files[i]+".shift");
		}
		for(int i=0;i<files.Length;i++){
			// With 10 files and shift 3, index 0 becomes 0004 and index 9 wraps to 0003.
			string newName=Path.GetDirectoryName(files[i])+"/"+basename+"_"+(((i+shift)%(files.Length))+1).ToString("0000")+".png";
			File.Move(files[i]+".shift",newName);
		}

	}
}
