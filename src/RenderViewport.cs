using UnityEngine;

public class RenderViewport : MonoBehaviour {
	// Public values:
	[Header("Paths:")]
	public string basePath = "/../screenshots/";
	public string folderPath = "source00";
	public string fileName = "screenshot";
	[Header("Slots:")]
	public Camera cam;

	[Header("Timed capture:")]
	public float timeCount = 2;
	public float FPS = 16f;
	public float delay = 1;//time before start the animation

	[Header("Time scales (slow down to catch up")]
	public float timeWindUp=0.2f;//slow down to catch up for sure
	public float timeOnCapture=0.05f;//on capture
	public float timePostCapture=1.0f;//post capture

	[Header("Resolutions:")]
	public Rect texturesize = new Rect(0, 0, 1024, 1024);
	public Rect screensize;
	[Header("Instant:")]
	public bool isCapture;
	public Texture2D mainTexture;
	public Texture2D proofTexture;
	public Texture2D alphaTexture;
	public int framenum;
	private float lastEvent;
	private float time;
	private float startTime;


	// capture a RGBA texture from a viewport and a color
	Texture2D CaptureFrame (Color c) {

		// change default background
		cam.backgroundColor=c;
		//storage
		Texture2D s2d=new Texture2D((int)texturesize.width,(int)texturesize.height,TextureFormat.RGBA32, false);
		//screen buffer
		RenderTexture r = RenderTexture.GetTemporary((int)screensize.width,(int)screensize.height, 32);

		// ReadPixels reads whichever render texture is active.
		RenderTexture.active=r;
		cam.targetTexture = r;
		cam.Render ();

		s2d.ReadPixels(new Rect(0, 0, Mathf.Min(r.width, s2d.width), Mathf.Min(r.height, s2d.height)),0,0);
		s2d.Apply();

		RenderTexture.active = null;
		cam.targetTexture = null;
		RenderTexture.ReleaseTemporary(r);

		return s2d;
	}

	// write alpha texture to FS
	void WriteTexture (Texture2D t, int f) {
		byte[] bytes = t.EncodeToPNG();
		// Frame 7 gives screenshot0007.png; the folder must already exist.
		System.IO.File.WriteAllBytes(Application.dataPath + basePath + folderPath + "/" + fileName + f.ToString("0000") + ".png", bytes);
	}

	// create alpha from black/white double
	Texture2D GetAlpha (Texture2D main, Texture2D proof) {
		Color[] mainColors = main.GetPixels (0);
		Color[] proofColors = proof.GetPixels (0);
		
		float a = 1;
		for (var i = 0; i < mainColors.Length; i++) {
			// Black gives main = a*C, white gives proof = a*C + (1-a), so white - proof + main =
			// a. Half-alpha red: main (0.5,0,0), proof (1,0.5,0.5), a = 0.5.
			a = (Color.white-proofColors[i] + mainColors[i]).grayscale;
			// Undo the premultiply from the black background: (0.5,0,0) / 0.5 = (1,0,0).
			mainColors [i] = mainColors[i] / a;
			mainColors [i].a = a;
		}
		Texture2D alpha = new Texture2D (main.width, main.height, TextureFormat.RGBA32, false);
		alpha.SetPixels(mainColors);
		alpha.Apply ();
		
		return alpha;
	}

	// proposerty safe capture
	[ContextMenu("Capture!")]
	void Capture () {
		FixParams();

		Discard (mainTexture);
		Discard (proofTexture);
		Discard (alphaTexture);
		// Black first: GetAlpha takes its first texture as the black-background shot.
		mainTexture = CaptureFrame (new Color (0, 0, 0, 1));
		proofTexture = CaptureFrame (new Color (1, 1, 1, 1));
		alphaTexture = GetAlpha (mainTexture, proofTexture);

		WriteTexture (alphaTexture, framenum);

		isCapture = false;
		// CaptureFrame leaves the white background set.
		cam.backgroundColor=new Color(0,0,0,1);
	}



	private static void Discard (Object o) {
		if (o == null) return;
		if (Application.isPlaying) Destroy (o); else DestroyImmediate (o);
	}

	// work with resolution 
	private void FixParams(){
		// marry resolution to screen resolution
		screensize=new Rect(0,0,Screen.width,Screen.height);
		// Assume that the main camera has proper background
		if (cam == null) {
			cam = Camera.main;
		}
	}
		
	void Iterate () {



		// Counted from Start (the component ticked on), not from the game's start, which left nothing to capture
		// once the game had run timeCount + delay seconds. Negative during the delay; lastEvent starts at 0, so nothing is captured then.
		time = Time.time-startTime-delay;



		if (time > timeCount) {//finish counting
			// slow down shooting
			Time.timeScale = timePostCapture;
		} else if (time >= lastEvent) {//continue counting
			Time.timeScale = timeOnCapture;
			// Spacing is in scaled game time, so 2 s at 16 FPS gives at most 33 frames.
			lastEvent = time + 1f / FPS;
			// Incremented first, so timed files start at 0001.
			framenum++;
			Capture ();
			Console.Log(framenum.ToString() + " (" + Time.time + ")");
		}
	}

	void OnEnable(){
		FixParams ();
	}

	void Start(){
		framenum = 0;
		startTime = Time.time;
		Time.timeScale = timeWindUp;
	}

	void FixedUpdate()
	{
	}

	void Update () {

		if (isCapture) {
			Capture();
			isCapture=false;
		}


		// watch iterations
		Iterate ();
	}
	
}
