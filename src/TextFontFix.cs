using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TextFontFix : MonoBehaviour 
{

	bool applyUnityTextFix = false;
	
	private Dictionary<Text, Color> textObjectDict = new Dictionary<Text, Color>();
	
	public void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void OnLevelWasLoaded()
	{
		// Set true so the flip in TextUpdate lands on false, restoring the stored colours before
		// the dictionary is cleared.
		applyUnityTextFix = true;
		TextUpdate();
		
		textObjectDict.Clear();
		applyUnityTextFix = false;
		
		//find all text objects in the scene that currently exist
		Text[] textObjs  =  FindObjectsOfType(typeof(Text)) as Text[];
		
		foreach(Text t in textObjs)
		{
			//add them to the dict and store their original color
			textObjectDict.Add(t, t.color);
		}

		CancelInvoke("TextUpdate");
		
		// Alternates every 3 seconds, starting 0.03 seconds after load: first call tints, next
		// restores.
		InvokeRepeating("TextUpdate", 0.03f, 3f);
	}
	
	public void TextUpdate()
	{
		applyUnityTextFix = !applyUnityTextFix;

		foreach(Text t in textObjectDict.Keys)
		{
			if(!t)
			{	//destroyed with the scene it was in
				continue;
			}
			if(applyUnityTextFix)
			{
				if(textObjectDict[t].r < 0.1f && textObjectDict[t].g < 0.1f && textObjectDict[t].b < 0.1f)
				{	//if their original color is black...tint them towards white
					t.color = Color.Lerp(textObjectDict[t], Color.white, .01f);
				}
				else
					t.color = Color.Lerp(textObjectDict[t], Color.black, .01f);
			}
			else
			{	//restore their color
				t.color = textObjectDict[t];
			}
		}
	}
}
