/*
 * Hexagon-pattern image effect that sends its inspector values to a shader every frame. Start and
 * OnValidate copy the instance values into static Change* fields. During play, Update copies those
 * statics back into the instance, so other code can drive the effect by setting the statics.
 * Because the statics are shared, every instance of this component reads and writes the same
 * values. Shape has no static counterpart.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Camera Filter Pack/AAA/Super Computer")]
public class CameraFilterPack_AAA_SuperComputer : MonoBehaviour
{
	#region Variables
	public Shader SCShader;
	
	public static Color ChangeBorderColor;

	public static Color ChangeHexaColor;
	
	public static float ChangeValue;
	
	public static Vector2 Changecenter;
	
	public static float ChangeRadius;
	
	public static float ChangeBorderSize = 1.0f;

	public static float ChangeSpotSize = 2.80f;

	public static float ChangeAlphaHexa = 1.0f;
	
	[Range(0f, 1f)]
	public float _AlphaHexa = 1.0f;

    private Vector4 ScreenResolution;

    private Material SCMaterial;

	private float TimeX = 1.0f;

	[Range(-20f, 20f)]
	public float ShapeFormula = 10.0f;

	[Range(0f, 6f)]
	public float Shape = 1.0f;
	
	[Range(-4f, 4f)]
	public float _BorderSize = 1.0f;
	
	public Color _BorderColor=new Color(0.0f,0.2f,1.0f,1.0f);
	
	public float _SpotSize = 2.5f;
	
	public Vector2 center = new Vector2(0.00f, 0.0f);
	
	public float Radius = 0.77f;
	#endregion

	#region Properties
	/// <summary>
	/// Created on first use from SCShader. The material is hidden and not saved, and OnDisable
	/// destroys it.
	/// </summary>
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

	private void Start()
	{
		// Copies the instance values into the statics so that Update's first copy back leaves them
		// unchanged.
		Changecenter=center;
		ChangeRadius=Radius;
		ChangeValue=ShapeFormula;
		ChangeAlphaHexa = _AlphaHexa;
		ChangeBorderSize=_BorderSize;
		ChangeBorderColor=_BorderColor;
		ChangeSpotSize=_SpotSize;
		
		// If the shader is not found, OnRenderImage falls back to a plain copy of the image.
		SCShader = Shader.Find("CameraFilterPack/AAA_Super_Computer");
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
	}
	#endregion
	
	void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
	{
		if (SCShader != null)
		{
		
		// The time value advances at a quarter of real time, so it passes 100 and wraps to 0 after
		// about 400 seconds.
		TimeX+=Time.deltaTime/4;
		if (TimeX>100)  TimeX=0;
		material.SetFloat("_TimeX", TimeX);
		material.SetFloat("_Value", ShapeFormula);
		material.SetFloat("_Value2", Shape);

		material.SetFloat("_PositionX", center.x);
		material.SetFloat("_PositionY", center.y);
		material.SetFloat("_Radius", Radius);
		
		material.SetFloat("_BorderSize", _BorderSize);
		material.SetColor("_BorderColor", _BorderColor);
		material.SetFloat("_AlphaHexa", _AlphaHexa);
		material.SetFloat("_SpotSize", _SpotSize);
		
		// Resolution is taken from the source texture on each frame, so it follows size changes.
		material.SetVector("_ScreenResolution",new Vector4(sourceTexture.width,sourceTexture.height,0.0f,0.0f));
				Graphics.Blit (sourceTexture, destTexture, material);
			}
		else
		{
		Graphics.Blit(sourceTexture, destTexture);
		}
	}
		
		 /// <summary>
		 /// Keeps the statics in step with inspector edits; otherwise the next Update in play mode
		 /// would write the old static values back.
		 /// </summary>
		 void OnValidate()
	     {
		 ChangeValue=ShapeFormula;
		 Changecenter=center;
		 ChangeRadius=Radius;
		 ChangeBorderSize=_BorderSize;
		ChangeBorderColor=_BorderColor;
		ChangeSpotSize=_SpotSize;
		ChangeAlphaHexa=_AlphaHexa;
	     }
		
		// Update is called once per frame
		void Update () 
		{
			// In edit mode the inspector values are left alone, so the statics do not override
			// them.
			if (Application.isPlaying)
			{
				ShapeFormula=ChangeValue;
				center=Changecenter;
				Radius=ChangeRadius;
				_BorderSize=ChangeBorderSize;
				_BorderColor=ChangeBorderColor;
				_SpotSize=ChangeSpotSize;
				_AlphaHexa=ChangeAlphaHexa;
			}
		}
		
		void OnDisable ()
		
		{
			if(SCMaterial)
			{
				DestroyImmediate(SCMaterial);
			}
		}
}
