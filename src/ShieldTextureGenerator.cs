using UnityEngine;
using System.Collections.Generic;

public partial class ShieldTextureGenerator : Singleton<ShieldTextureGenerator>
{
    public int shieldWidth;
    public int shieldHeight;
    private int currentIndex = 0;

    /// <summary>
    /// Builds a shieldWidth x (shieldHeight+52) texture; the extra 52 rows hold the top symbol.
    /// Returns null without "BotPatternBase".
    /// </summary>
    public Texture2D GenerateShield(Dictionary<string,object> shieldData)
    {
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
        // Height adds 52 rows so the 142x52 top symbol fits above the shield.
        Texture2D generatedTexture = new Texture2D(shieldWidth, shieldHeight + 52, TextureFormat.ARGB32, false);
        Color[] colors = generatedTexture.GetPixels();

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = clearColor;
        }

        // Top layers fill the first topPatternBase.Length pixels; the bottom layers follow
        // directly after them in the same array.
        for (int i = 0; i < topPatternBase.Length; i++)
        {
            // Colours were just cleared, so this always holds here.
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
                        // The outline red channel blends the two colours: r=0.25 gives 25% colour1
                        // and 75% colour2.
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

        // Centres the 142-pixel symbol: a width of 300 gives x from 79 to 220; y starts at the
        // first row above the shield.
        int startingX = shieldWidth / 2 - 71;
        int startingY = shieldHeight;
        generatedTexture.SetPixels(startingX, startingY, 142, 52, topSymbol);

        startingX = shieldWidth / 2 - 35;
        startingY = shieldHeight / 2 - 35;

        // Blends the 70x70 mid symbol at the shield centre over the colours already there, keeping
        // their weight at (1 - symbol alpha).
        for (int j = 0; j < 70; j++)
        {
            for (int i = 0; i < 70; i++)
            {
                int posX = startingX + i + ((startingY + j) * shieldWidth);
                int posMid = (j * 70) + i;
                if (midSymbol[posMid].a > 0)
                {
                    colors[posX] = midSymbol[posMid] + colors[posX]*(1-midSymbol[posMid].a);
                }
            }
        }

        // Only the shield area is written, so the top-symbol rows set above stay untouched.
        generatedTexture.SetPixels(0, 0, shieldWidth, shieldHeight, colors);
        generatedTexture.Apply();
        return generatedTexture;
    }
}
