/*
 * Composites the camera image with two extra camera renders through a liquid material, as a screen
 * post-effect. Start gives all three cameras one orthographic size and sets camera_0's height,
 * both interpolated from the screen's height/width, and copies the level texture offset from
 * MasterFlow once. Each frame, OnRenderImage renders camera_1 and camera_2 into cleared temporary
 * textures. It then passes them, with the source image and MasterFlow level data, to
 * waterMaterial, blits to the destination and releases the temporaries.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LiquidFX : MonoBehaviour
{
    #region VARIABLES
    [Header("Screen Size Parameters")]
    public float _9_16_orthosize;
    public float _9_16_Ypos;
    public float _9_19_5_orthosize;
    public float _9_19_5_Ýpos;

    [Header("Shader Parameters")]
    public Material waterMaterial;
    public Camera camera_0;
    public Camera camera_1;
    public Camera camera_2;
    public float density;
    public float transparency;
    public static float wobbleAmplitude;
    public static float waterWobbleTimer = 0;
    public Vector2 levelTextureOffset;


    #endregion

    #region FUNCTIONS  \/

    // Start is called before the first frame update
    private void Start()
    {
    // Only camera_0 is moved afterwards, keeping its x and z; camera_1 and camera_2 share its size
    // but not its position.
    camera_2.orthographicSize = (camera_1.orthographicSize = camera_0.orthographicSize = GetRatio(_9_16_orthosize, _9_19_5_orthosize));
        camera_0.transform.position = new Vector3(camera_0.transform.position.x, GetRatio(_9_16_Ypos, _9_19_5_Ýpos), camera_0.transform.position.z);

        // Read once, so later changes to MasterFlow.levelTextureOffset reach the shader only if
        // Start runs again.
        levelTextureOffset = MasterFlow.levelTextureOffset;
    }


    /// <summary>
    /// Straight line through two points: a height/width of about 1.778 gives min and about 2.167
    /// gives max, since 2.1666667 - 0.3888889 = 1.7777778. Other ratios extrapolate along the same
    /// line with no clamp.
    /// </summary>
    private float GetRatio(float min, float max)
    {
        float width = Screen.width;
        float height = Screen.height;
        float ratio = height / width;
        float denominator = (max-min) / 0.3888889f;
        float secondparam = max - (denominator * 2.1666667f);
        float result = ((ratio * denominator) + secondparam);
        return result;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        //Particles

        RenderTexture liquidTex = RenderTexture.GetTemporary(Screen.width, Screen.height, 32);
        RenderTexture overlayTex = RenderTexture.GetTemporary(Screen.width, Screen.height, 32);

        // Clearing color to transparent keeps pixels left in a reused temporary texture out of
        // areas camera_1 does not draw.
        RenderTexture.active = liquidTex;
        GL.Clear(false, true, Color.clear);
        RenderTexture.active = null;

        camera_1.targetTexture = liquidTex;
        camera_1.Render();
        camera_1.targetTexture = null;

        //Overlay

        RenderTexture.active = overlayTex;
        GL.Clear(false, true, Color.clear);
        RenderTexture.active = null;

        camera_2.targetTexture = overlayTex;
        camera_2.Render();
        camera_2.targetTexture = null;

        waterMaterial.SetTexture("_MainTex", src);
        waterMaterial.SetTexture("_LiquidTex", liquidTex);
        waterMaterial.SetTexture("_Overlay", overlayTex);

        waterMaterial.SetFloat("levelTexXScale", 1.5f);
        // The Y scale follows the screen shape, e.g. on 1080x2340 it is 1.5 * 2.1667 = 3.25.
        waterMaterial.SetFloat("levelTexYScale", 1.5f * (Screen.height * 1f) / (Screen.width * 1f));

        waterMaterial.SetFloat("_Density", density);
        waterMaterial.SetFloat("_Transparency", transparency);
        waterMaterial.SetColor("_LiquidColor", MasterFlow.waterColorsMasterList[PlayerData.GetWaterColor()]);

        // Without a MasterFlow instance only the three level colors are set, to white; the level
        // textures and position keep whatever the material already held.
        if (MasterFlow.instance != null)
        {
            waterMaterial.SetColor("_LevelColorR", MasterFlow.levelColorR);
            waterMaterial.SetColor("_LevelColorG", MasterFlow.levelColorG);
            waterMaterial.SetColor("_LevelColorB", MasterFlow.levelColorB);
            waterMaterial.SetTexture("_LevelTexR", MasterFlow.levelTextureR);
            waterMaterial.SetTexture("_LevelTexG", MasterFlow.levelTextureG);
            waterMaterial.SetTexture("_LevelTexB", MasterFlow.levelTextureB);

            waterMaterial.SetFloat("levelTexXPos", levelTextureOffset.x);
            waterMaterial.SetFloat("levelTexYPos", levelTextureOffset.y);
        }
        else
        {
            waterMaterial.SetColor("_LevelColorR", Color.white);
            waterMaterial.SetColor("_LevelColorB", Color.white);
            waterMaterial.SetColor("_LevelColorG", Color.white);
        }

        Graphics.Blit(src, dest, waterMaterial);

        RenderTexture.ReleaseTemporary(liquidTex);
        RenderTexture.ReleaseTemporary(overlayTex);
    }

    #endregion
}
