/*
 * Awake loads every string element of the XML resource into a name-to-text dictionary and then
 * unloads the asset. GetLocalisedText looks up a key and fills its string.Format placeholders from
 * args.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LocalisationManager : MonoSingleton<LocalisationManager> {
	//--------Const----------
	//------Attributes-------
	[SerializeField]
	private Material[]	fontMaterialsToManage;

	[SerializeField]
	private string[]	materialPaths;

	[SerializeField]
	private string[]	languages;

	private Dictionary<string,string> strings = null;
	//------Properties-------
	
	//------Initialisation--------
	void Awake()
	{
		MonoSingleton<LocalisationManager>.Instance = this;

		TextAsset asset = Resources.Load("XML/International") as TextAsset;
		XMLNode rootNode = new XMLReader().Read(asset.text);

		strings = new Dictionary<string, string>();
		
		ParseStrings(rootNode);

		Resources.UnloadAsset( asset );
		System.GC.Collect();
	}

	//---------Running--------

	//-------Engine Inters---------
	//---------Internals---------
	private void ParseStrings(XMLNode node)
	{
		// Recurses depth first; children of a string node are never visited, and a repeated name
		// attribute makes Dictionary.Add throw.
		if(node.TagName == "string")
		{
			Dictionary<string,string> attributes = node.Attributes;
			string name = attributes["name"];
			strings.Add(name, node.Value);
		}
		else
		{			
			foreach(XMLNode child in node.Children)
			{
				ParseStrings(child); 
			}
		}
	}
	
	public string GetLocalisedText(string key, params object[] args)
	{
		if(strings == null || !strings.ContainsKey(key))
		{
			Debug.LogError("Missing key: "+key);
			// A missing key logs an error and returns a marker text instead of throwing.
			return "NO KEY";
		}
		
		return string.Format(strings[key], args);
	}
}
