using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Camera Filter Pack/AAA/Blood")]
public class CameraFilterPack_AAA_Blood : MonoBehaviour
{
	#region Variables
	public Shader SCShader;
	private float TimeX = 1.0f;

	[Range(0f, 128f)]
	public float Broken_Big = 1.0f;

	[Range(0f, 128f)]
    public float Broken_Small;

	[Range(0f, 128f)]
    public float Broken_Medium;

	[Range(0f, 128f)]
    public float Broken_High;

	[Range(0f, 0.004f)]
	public float LightReflect = 0.002f;
	
	
	private Material SCMaterial;
    private Texture2D Texture2;
	#endregion
	
	#region Properties
	Material material
	{
		get
		{
			if(SCMaterial == null)
			{
				SCMaterial = new Material(SCShader);
				SCMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return SCMaterial;
		}
	}
	#endregion

	// Use this for initialization
	void Start()
	{
		#if UNITY_EDITOR || UNITY_STANDALONE
            Texture2 = Resources.Load("CameraFilterPack_AAA_Blood1") as Texture2D;
        #else
		Texture2 = Resources.Load("CameraFilterPack_AAA_Blood1") as Texture2D;
	#endif
		SCShader = Shader.Find("CameraFilterPack/AAA_Blood");
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
	}

	void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{
		if (SCShader != null)
		{
            TimeX += Time.deltaTime;
            if (TimeX > 100) TimeX = 0;
            material.SetFloat("_TimeX", TimeX);
            material.SetFloat("_Value", LightReflect);
            material.SetFloat("_Value2", Broken_Small);
            material.SetFloat("_Value3", Broken_Medium);
            material.SetFloat("_Value4", Broken_High);
            material.SetFloat("_Value5", Broken_Big);
			material.SetTexture("_MainTex2", Texture2);
            Graphics.Blit(sourceTexture, destTexture, material);
        }
		else
		{
			Graphics.Blit(sourceTexture, destTexture);
		}
	}

	// Update is called once per frame
	void Update()
	{


	}

	void OnDisable()
	{
		if (SCMaterial)
		{
			DestroyImmediate(SCMaterial);
		}
	}
}
