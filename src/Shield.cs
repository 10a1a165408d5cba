/*
 * Applies a shield appearance, described by a string-keyed dictionary, to the materials of six
 * renderers, and turns a shield back into that kind of dictionary. Each texture is loaded from
 * Resources by joining ShieldPath, a section folder and the stored name. Each of the four colors
 * is stored as four separate channel entries. Init() fetches the dictionary from the user team's
 * "shield" entry and hands it to Init(dic), which loads textures, parses colors and then pushes
 * the colors to the materials through UpdateColors.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shield : MonoBehaviour 
{
	
	/// <summary>
	/// Load paths are built as ShieldPath + section path + name, so a top symbol named X loads from
	/// "Shield/Coronas/X".
	/// </summary>
	public const string ShieldPath 		= "Shield/";
	public const string TopShapePath 		= "Shapes/UP Shapes/";	
	public const string BotShapePath 		= "Shapes/DOWN Shapes/";	
	public const string TopPatternPath 		= "Patterns/UP Patterns/";	
	public const string BotPatternPath 		= "Patterns/DOWN Patterns/";	
	public const string TopOutlinePath 		= "Outlines/UP Outlines/";	
	public const string BotOutlinePath 		= "Outlines/DOWN Outlines/";	
	public const string TopSymbolPath 		= "Coronas/";	
	public const string MidSymbolPath 		= "Detalles/";	

	public Renderer TopPattern;
	public Renderer BotPattern;
	public Renderer TopOutline;
	public Renderer BotOutline;
	public Renderer TopSymbol;
	public Renderer MidSymbol;

	public Color TopColor1;
	public Color TopColor2;
	public Color BotColor1;
	public Color BotColor2;

	/// <summary>
	/// Reading and writing both index this array by position: 0–7 are texture names and 8–23 are r,
	/// g, b, a channels in four groups of four. Reordering the array changes what each saved value
	/// means.
	/// </summary>
	public static string[] keys = new string[]
	{
		"TopPatternBase",	//0
		"TopPattern",		//1
		"BotPatternBase",	//2
		"BotPattern",		//3
		"TopOutline",		//4
		"BotOutline",		//5
		"TopSymbol",		//6	
		"MidSymbol",		//7	
		       
		"TopColor1 r",		//8
		"TopColor1 g",		//9
		"TopColor1 b",		//10
		"TopColor1 a",		//11		
		"TopColor2 r",		//12
		"TopColor2 g",		//13
		"TopColor2 b",		//14
		"TopColor2 a",		//15
 
		"BotColor1 r",		//16
		"BotColor1 g",		//17
		"BotColor1 b",		//18
		"BotColor1 a",		//19	
		"BotColor2 r",		//20
		"BotColor2 g",		//21
		"BotColor2 b",		//22
		"BotColor2 a"		//23
	};

	/// <summary>
	/// Loads the same textures as Init(dic) but only stores the colors in fields without calling
	/// UpdateColors, so the materials keep their old colors until that call is made; it returns
	/// this. A missing key throws KeyNotFoundException.
	/// </summary>
	public Shield ShieldObject(Dictionary<string,object> dic)
	{
		// The pattern renderers take the _Shield_Base and _Shield_Pattern shader textures, while
		// the outline and symbol renderers use only mainTexture.
		TopPattern.material.SetTexture("_Shield_Base", (Texture)Resources.Load(ShieldPath + TopShapePath + dic[Shield.keys[0]].ToString()));
		TopPattern.material.SetTexture("_Shield_Pattern", (Texture)Resources.Load(ShieldPath + TopPatternPath + dic[Shield.keys[1]].ToString()));
		BotPattern.material.SetTexture("_Shield_Base", (Texture)Resources.Load(ShieldPath + BotShapePath + dic[Shield.keys[2]].ToString()));
		BotPattern.material.SetTexture("_Shield_Pattern", (Texture)Resources.Load(ShieldPath + BotPatternPath + dic[Shield.keys[3]].ToString()));
		TopOutline.material.mainTexture = (Texture)Resources.Load(ShieldPath + TopOutlinePath + dic[Shield.keys[4]].ToString());
		BotOutline.material.mainTexture = (Texture)Resources.Load(ShieldPath + BotOutlinePath + dic[Shield.keys[5]].ToString());
		TopSymbol.material.mainTexture = (Texture)Resources.Load(ShieldPath + TopSymbolPath + dic[Shield.keys[6]].ToString());
		MidSymbol.material.mainTexture = (Texture)Resources.Load(ShieldPath + MidSymbolPath + dic[Shield.keys[7]].ToString());
		
		// Each channel goes through ToString and then float.Parse, so a boxed float or a numeric
		// string both work; parsing follows the current culture's number format and throws
		// FormatException on text that is not a number.
		TopColor1 = new Color( float.Parse(dic[Shield.keys[8]].ToString()), float.Parse(dic[Shield.keys[9]].ToString()), float.Parse(dic[Shield.keys[10]].ToString()), float.Parse(dic[Shield.keys[11]].ToString()) );
		TopColor2 = new Color( float.Parse(dic[Shield.keys[12]].ToString()), float.Parse(dic[Shield.keys[13]].ToString()), float.Parse(dic[Shield.keys[14]].ToString()), float.Parse(dic[Shield.keys[15]].ToString()) );
		BotColor1 = new Color( float.Parse(dic[Shield.keys[16]].ToString()), float.Parse(dic[Shield.keys[17]].ToString()), float.Parse(dic[Shield.keys[18]].ToString()), float.Parse(dic[Shield.keys[19]].ToString()) );
		BotColor2 = new Color( float.Parse(dic[Shield.keys[20]].ToString()), float.Parse(dic[Shield.keys[21]].ToString()), float.Parse(dic[Shield.keys[22]].ToString()), float.Parse(dic[Shield.keys[23]].ToString()) );

		return this;
	}

	public void Init()
	{
		Debug.Log("SHIELD INIT...");

		Dictionary<string,object> d = new Dictionary<string, object>();
		// When the team record has no shield entry, nothing is applied and the renderers keep
		// their current textures and colors.
		if (PlayerManager.instance.userTeam.parseObject.TryGetValue<Dictionary<string, object>> ("shield", out d))
		{
			Init(d);
		}
	}

	public void Init(Dictionary<string,object> dic)
	{
		TopPattern.material.SetTexture("_Shield_Base", (Texture)Resources.Load(ShieldPath + TopShapePath + dic[Shield.keys[0]].ToString()));
		TopPattern.material.SetTexture("_Shield_Pattern", (Texture)Resources.Load(ShieldPath + TopPatternPath + dic[Shield.keys[1]].ToString()));
		BotPattern.material.SetTexture("_Shield_Base", (Texture)Resources.Load(ShieldPath + BotShapePath + dic[Shield.keys[2]].ToString()));
		BotPattern.material.SetTexture("_Shield_Pattern", (Texture)Resources.Load(ShieldPath + BotPatternPath + dic[Shield.keys[3]].ToString()));
		TopOutline.material.mainTexture = (Texture)Resources.Load(ShieldPath + TopOutlinePath + dic[Shield.keys[4]].ToString());
		BotOutline.material.mainTexture = (Texture)Resources.Load(ShieldPath + BotOutlinePath + dic[Shield.keys[5]].ToString());
		TopSymbol.material.mainTexture = (Texture)Resources.Load(ShieldPath + TopSymbolPath + dic[Shield.keys[6]].ToString());
		MidSymbol.material.mainTexture = (Texture)Resources.Load(ShieldPath + MidSymbolPath + dic[Shield.keys[7]].ToString());
		
		TopColor1 = new Color( float.Parse(dic[Shield.keys[8]].ToString()), float.Parse(dic[Shield.keys[9]].ToString()), float.Parse(dic[Shield.keys[10]].ToString()), float.Parse(dic[Shield.keys[11]].ToString()) );
		TopColor2 = new Color( float.Parse(dic[Shield.keys[12]].ToString()), float.Parse(dic[Shield.keys[13]].ToString()), float.Parse(dic[Shield.keys[14]].ToString()), float.Parse(dic[Shield.keys[15]].ToString()) );
		BotColor1 = new Color( float.Parse(dic[Shield.keys[16]].ToString()), float.Parse(dic[Shield.keys[17]].ToString()), float.Parse(dic[Shield.keys[18]].ToString()), float.Parse(dic[Shield.keys[19]].ToString()) );
		BotColor2 = new Color( float.Parse(dic[Shield.keys[20]].ToString()), float.Parse(dic[Shield.keys[21]].ToString()), float.Parse(dic[Shield.keys[22]].ToString()), float.Parse(dic[Shield.keys[23]].ToString()) );
	
		// Without this call the parsed colors stay only in the fields and never reach the
		// materials.
		UpdateColors();
	}

	/// <summary>
	/// Pushes the color fields to the two pattern materials: color 1 is the base color and color 2
	/// is the pattern color for each half.
	/// </summary>
	public void UpdateColors()
	{
		TopPattern.material.SetColor("_Base_Color",TopColor1);
		TopPattern.material.SetColor("_Pattern_Color",TopColor2);
		BotPattern.material.SetColor("_Base_Color",BotColor1);
		BotPattern.material.SetColor("_Pattern_Color",BotColor2);
	}

	/// <summary>
	/// Is the reverse of Init(dic): it records texture asset names rather than paths, and colors as
	/// boxed floats that Init parses again. A renderer whose material has no texture set makes the
	/// .name access throw.
	/// </summary>
	public static Dictionary<string,object> ShieldToDictionary(Shield s)
	{
		Dictionary<string,object> dic = new Dictionary<string, object>();
		dic.Add(keys[0], 	s.TopPattern.material.GetTexture("_Shield_Base").name);
		dic.Add(keys[1], 	s.TopPattern.material.GetTexture("_Shield_Pattern").name);
		dic.Add(keys[2], 	s.BotPattern.material.GetTexture("_Shield_Base").name);
		dic.Add(keys[3], 	s.BotPattern.material.GetTexture("_Shield_Pattern").name);
		dic.Add(keys[4], 	s.TopOutline.material.mainTexture.name);
		dic.Add(keys[5], 	s.BotOutline.material.mainTexture.name);
		dic.Add(keys[6], 	s.TopSymbol.material.mainTexture.name);
		dic.Add(keys[7], 	s.MidSymbol.material.mainTexture.name);
		
		dic.Add(keys[8], 	s.TopColor1.r);
		dic.Add(keys[9], 	s.TopColor1.g);
		dic.Add(keys[10], 	s.TopColor1.b);
		dic.Add(keys[11], 	s.TopColor1.a);
		dic.Add(keys[12], 	s.TopColor2.r);
		dic.Add(keys[13], 	s.TopColor2.g);
		dic.Add(keys[14], 	s.TopColor2.b);
		dic.Add(keys[15], 	s.TopColor2.a);
		dic.Add(keys[16], 	s.BotColor1.r);
		dic.Add(keys[17], 	s.BotColor1.g);
		dic.Add(keys[18], 	s.BotColor1.b);
		dic.Add(keys[19], 	s.BotColor1.a);
		dic.Add(keys[20], 	s.BotColor2.r);
		dic.Add(keys[21], 	s.BotColor2.g);
		dic.Add(keys[22], 	s.BotColor2.b);
		dic.Add(keys[23], 	s.BotColor2.a);

		return dic;
	}
	
}
