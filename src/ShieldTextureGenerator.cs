/*
 * Builds a flat shield image from saved shield data. It loads the top and bottom shape, pattern
 * and outline textures, two symbols and four colours, composites them into one pixel array, and
 * returns a new texture. The texture is shieldWidth wide and shieldHeight plus 52 tall. The
 * top-half arrays fill the first shieldWidth × shieldHeight/2 pixels from row 0, and the
 * bottom-half arrays fill the next block. The 70×70 middle symbol is blended over the centre of
 * that area, and the 142×52 top symbol fills the extra rows.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ShieldTextureGenerator : Singleton<ShieldTextureGenerator>
{
    public int shieldWidth;
    public int shieldHeight;
    private int currentIndex = 0;

    public Texture2D GenerateShield(Dictionary<string,object> shieldData)
    {
        // Data without a BotPatternBase entry yields no texture. The other keys read later are not
        // checked and must be present.
        if (!shieldData.ContainsKey("BotPatternBase"))
        {
            return null;
        }

        Color[] topPatternBase;
        Color[] topPattern;
        Color[] topOutline;
        Color[] botPatternBase;
        Color[] botPattern;
        Color[] botOutline;
        Color[] topSymbol;
        Color[] midSymbol;

        Color topColor1;
        Color topColor2;
        Color botColor1;
        Color botColor2;

        LoadValuesFromShieldData(shieldData, out topPatternBase, out topOutline, out topPattern, out botPatternBase,
                                    out botOutline, out botPattern, out midSymbol, out topSymbol,out topColor1, out topColor2, out botColor1, out botColor2);

        Color clearColor = new Color(0, 0, 0, 0);
        Texture2D generatedTexture = new Texture2D(shieldWidth, shieldHeight + 52, TextureFormat.ARGB32, false);
        // The array covers all shieldHeight + 52 rows, but only its first shieldWidth ×
        // shieldHeight entries are written back at the end.
        Color[] colors = generatedTexture.GetPixels();

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = clearColor;
        }

        for (int i = 0; i < topPatternBase.Length; i++)
        {
            // Every entry is still clear at this point, so this test passes. A visible pattern
            // pixel is copied as it is; otherwise, pixels inside the shape (red > 0) get a mix of
            // the two colours.
            if (colors[i].a < 0.81f)
            {
                if (topPattern[i].a > 0)
                {
                    colors[i] = topPattern[i];
                }
                else
                {
                    if (topPatternBase[i].r > 0)
                    {
                        // The outline's red channel weights the colours: red 0.25 gives 25%
                        // topColor1 and 75% topColor2, and red 1 gives pure topColor1.
                        colors[i] = topColor1 * topOutline[i].r + topColor2 * (1 - topOutline[i].r);
                    }
                    else
                    {
                        colors[i] = clearColor;
                    }
                }
            }
        }

        for (int i = 0; i < botPatternBase.Length; i++)
        {
            // The bottom half starts right after the top half's pixels: with shieldWidth 200 and
            // shieldHeight 300, the offset is 200 × 150 = 30000.
            if (colors[i + topPatternBase.Length].a < 0.81f)
            {
                if (botPattern[i].a > 0)
                {
                    colors[i + topPatternBase.Length] = botPattern[i];
                }
                else
                {
                    if (botPatternBase[i].r > 0)
                    {
                        colors[i + topPatternBase.Length] = botColor1 * botOutline[i].r + botColor2 * (1 - botOutline[i].r);
                    }
                    else
                    {
                        colors[i + topPatternBase.Length] = clearColor;
                    }
                }
            }
        }

        // Centres the 142-wide top symbol in the rows from shieldHeight upward. It is written
        // straight into the texture, and the later SetPixels of the shield area never reaches
        // these rows, so the order of the two writes does not matter.
        int startingX = shieldWidth / 2 - 71;
        int startingY = shieldHeight;
        generatedTexture.SetPixels(startingX, startingY, 142, 52, topSymbol);

        startingX = shieldWidth / 2 - 35;
        // The middle symbol's corner sits 35 pixels left of and below the centre: shieldWidth 200
        // and shieldHeight 300 give (65, 115).
        startingY = shieldHeight / 2 - 35;

        for (int j = 0; j < 70; j++)
        {
            for (int i = 0; i < 70; i++)
            {
                // Row-major index into colors for pixel (startingX + i, startingY + j); posMid is
                // the same pixel within the 70-wide symbol.
                int posX = startingX + i + ((startingY + j) * shieldWidth);
                int posMid = (j * 70) + i;
                if (midSymbol[posMid].a > 0)
                {
                    // The symbol colour is added unscaled, and the base keeps (1 − symbol alpha).
                    // For example, a symbol alpha of 0.5 keeps half of the existing pixel.
                    colors[posX] = midSymbol[posMid] + colors[posX]*(1-midSymbol[posMid].a);
                }
            }
        }

        generatedTexture.SetPixels(0, 0, shieldWidth, shieldHeight, colors);
        // Apply uploads the changed pixels; without it the texture would render without them.
        generatedTexture.Apply();
        return generatedTexture;
    }
    /// <summary>
    /// Reads the shield's textures from Resources/Shield at the sizes GenerateShield lays out (each
    /// half shieldWidth x shieldHeight/2, top symbol 142x52, mid symbol 70x70) and its colours.
    /// </summary>
    void LoadValuesFromShieldData(Dictionary<string,object> shieldData, out Color[] topPatternBase, out Color[] topOutline, out Color[] topPattern,
                                  out Color[] botPatternBase, out Color[] botOutline, out Color[] botPattern, out Color[] midSymbol, out Color[] topSymbol,
                                  out Color topColor1, out Color topColor2, out Color botColor1, out Color botColor2)
    {
        int half = shieldHeight / 2;
        // Shield.keys is read by fixed index: entries 0–7 name the textures, and entries 8–23 hold
        // four RGBA colours, four entries each.
        topPatternBase = LoadPixels(Shield.TopShapePath, shieldData[Shield.keys[0]], shieldWidth, half);
        topPattern = LoadPixels(Shield.TopPatternPath, shieldData[Shield.keys[1]], shieldWidth, half);
        botPatternBase = LoadPixels(Shield.BotShapePath, shieldData[Shield.keys[2]], shieldWidth, half);
        botPattern = LoadPixels(Shield.BotPatternPath, shieldData[Shield.keys[3]], shieldWidth, half);
        topOutline = LoadPixels(Shield.TopOutlinePath, shieldData[Shield.keys[4]], shieldWidth, half);
        botOutline = LoadPixels(Shield.BotOutlinePath, shieldData[Shield.keys[5]], shieldWidth, half);
        topSymbol = LoadPixels(Shield.TopSymbolPath, shieldData[Shield.keys[6]], 142, 52);
        midSymbol = LoadPixels(Shield.MidSymbolPath, shieldData[Shield.keys[7]], 70, 70);

        topColor1 = LoadColor(shieldData, 8);
        topColor2 = LoadColor(shieldData, 12);
        botColor1 = LoadColor(shieldData, 16);
        botColor2 = LoadColor(shieldData, 20);
    }

    /// <summary>
    /// The texture's pixels, sampled to width x height when it has another size.
    /// </summary>
    Color[] LoadPixels(string path, object textureName, int width, int height)
    {
        // A name with no texture under this path makes Resources.Load return null, and the width
        // check then throws.
        Texture2D texture = (Texture2D)Resources.Load(Shield.ShieldPath + path + textureName.ToString());
        if (texture.width == width && texture.height == height)
        {
            return texture.GetPixels();
        }
        Color[] pixels = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Nearest-pixel sampling by integer division: with a 400-wide source and width
                // 200, x 3 reads column 3 × 400 / 200 = 6.
                pixels[y * width + x] = texture.GetPixel(x * texture.width / width, y * texture.height / height);
            }
        }
        return pixels;
    }

    Color LoadColor(Dictionary<string,object> shieldData, int firstKey)
    {
        // Each entry's string form is parsed with float.Parse, which follows the current culture's
        // number format.
        return new Color(float.Parse(shieldData[Shield.keys[firstKey]].ToString()), float.Parse(shieldData[Shield.keys[firstKey + 1]].ToString()),
                         float.Parse(shieldData[Shield.keys[firstKey + 2]].ToString()), float.Parse(shieldData[Shield.keys[firstKey + 3]].ToString()));
    }
}
