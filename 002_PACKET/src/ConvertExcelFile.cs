/*
 * Converts a chosen xlsx localization workbook into text files, one per entry in tableStringType,
 * by running an external converter executable for each entry in turn. RefreshLocalizedLabel then
 * reads the produced files into String2Table and tells the UI to refresh. The converter's path is
 * kept in PlayerPrefs under "CONVERTER_PATH". SetConverter asks for the converter when no path is
 * stored, and the stored path is reused without a prompt afterwards. A single lazily created
 * instance holds the table list and the output folder that both steps share.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public class ConvertExcelFile 
{
	/// <summary>
	/// Output folder under the project's Assets data path. Later paths are built with backslashes.
	/// </summary>
	private string outputPath = Application.dataPath + "\\Localize";
	/// <summary>
	/// Each entry gives the table name used for the output file, the data name passed to the
	/// converter, a string type, and a scenario flag. Scenario entries are parsed as scenario data.
	/// For the other entries, "0" selects localize-string parsing and any other value selects
	/// item-string parsing.
	/// </summary>
	private TableStringType[] tableStringType = new TableStringType[]
	{
		new TableStringType("GameUI", "GameUIData", "0", false),
		new TableStringType("ItemEquipment", "ItemEquipmentData", "1", false),
		new TableStringType("Item_Ingrediant", "ItemIngrediantData", "1", false),
		new TableStringType("Option", "OptionData", "0", false),
		new TableStringType("Quest", "QuestStringData", "0", false),
		new TableStringType("Monster", "MonsterData", "0", false),
		new TableStringType("Skill", "SkillData", "0", false),
		new TableStringType("GameTip", "GameTipData", "0", false),
		new TableStringType("TutoUI", "TutoUIData", "0", false),
		new TableStringType("Development", "DEV", "0", false),
		new TableStringType("main_chapter_1", "ScenarioData", "0", true),
		new TableStringType("main_chapter_2", "ScenarioData", "0", true),
		new TableStringType("main_chapter_3", "ScenarioData", "0", true),
		new TableStringType("main_chapter_4", "ScenarioData", "0", true),
		new TableStringType("main_chapter_5", "ScenarioData", "0", true),
		new TableStringType("main_chapter_6", "ScenarioData", "0", true),
		new TableStringType("main_chapter_7", "ScenarioData", "0", true),
		new TableStringType("main_chapter_8", "ScenarioData", "0", true),
		new TableStringType("main_chapter_9", "ScenarioData", "0", true),
		new TableStringType("main_chapter_10", "ScenarioData", "0", true),
		new TableStringType("main_chapter_11", "ScenarioData", "0", true),
		new TableStringType("main_chapter_12", "ScenarioData", "0", true),
		new TableStringType("Tutorial", "ScenarioData", "0", true),
	};
	
	private static ConvertExcelFile _instance = null;
	/// <summary>
	/// Created on first access and shared afterwards.
	/// </summary>
	public static ConvertExcelFile instance
	{
		get
		{
			if (_instance == null)
				_instance = new ConvertExcelFile();
			return _instance;
		}
	}
	
	public void Convert()
	{
		string[] converter = null;
		// With no stored path the user is prompted. A stored path is used as is, without checking
		// that the file exists.
		if (PlayerPrefs.HasKey("CONVERTER_PATH") == false)
			converter = SetConverter();
		else
			converter = new string[] {PlayerPrefs.GetString("CONVERTER_PATH")};
		
		// A cancelled dialog ends the conversion before anything runs.
		if (converter == null || converter.Length == 0)
			return;
		
		string[] source = SFB.StandaloneFileBrowser.OpenFilePanel("Select localization file to convert", string.Empty,new SFB.ExtensionFilter[] {new SFB.ExtensionFilter("Excel File", new string[] {"xlsx"})}, false);
		if (source == null || source.Length == 0)
			return;
		
		if (Directory.Exists(outputPath) == false)
			Directory.CreateDirectory(outputPath);
		
		for (int i = 0; i < tableStringType.Length; i++)
		{
			try
			{
				Process process = new Process();
				process.StartInfo.FileName = converter[0];
				// For the GameUI entry the arguments are: "<source>" "<outputPath>\GameUI" GameUI
				// GameUIData TXT 0 JPN.
				process.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\\{2}\" {3} {4} TXT {5} JPN", source[0], outputPath, tableStringType[i].tableName, tableStringType[i].tableName, tableStringType[i].dataName, tableStringType[i].stringType);
				process.Start();
				// Waiting here runs the conversions one after another and blocks the caller until
				// each process exits.
				process.WaitForExit();
			}
			catch (System.Exception)
			{
				// Any failure ends the whole run, so the remaining tables and the refresh are
				// skipped.
				return;
			}
		}
		
		RefreshLocalizedLabel();
	}

	public void RefreshLocalizedLabel()
	{
		for (int i = 0; i < tableStringType.Length; i++)
		{
			// Application.dataPath uses forward slashes, so every slash is turned into a backslash
			// to match the rest of the path. The file read is "<tableName>_JPN.txt".
			string path = string.Format("{0}\\{1}_JPN.txt", outputPath, tableStringType[i].tableName).Replace('/', '\\');
			// Tables whose file is missing are skipped without error.
			if (File.Exists(path) == false)
				continue;
			
			FileStream fileStream = File.Open(path, FileMode.Open);
			byte[] bytes = new byte[fileStream.Length];
			fileStream.Read(bytes, 0, bytes.Length);
			
			if (tableStringType[i].isScenario == false)
			{
				if (tableStringType[i].stringType.Equals("0"))
					TableManager.instance.GetTable<String2Table>().ParseLocalizeStringData(bytes);
				else
					TableManager.instance.GetTable<String2Table>().ParseItemStringData(bytes);
			}
			else
			{
				TableManager.instance.GetTable<String2Table>().ParseScenarioStringData(bytes);
			}
			
			fileStream.Flush();
			fileStream.Close();
			fileStream.Dispose();
			bytes = null;
		}
		// Sent once, after every available file has been parsed.
		UIRoot.Broadcast("RefreshLocalizedLabel");
	}
	
	
	public class TableStringType
	{
		public string tableName;
		public string dataName;
		public string stringType;
		public bool isScenario;
		public TableStringType(string tableName, string dataName, string stringType, bool isScenario)
		{
			this.tableName = tableName;
			this.dataName = dataName;
			this.stringType = stringType;
			this.isScenario = isScenario;
		}
	}

	/// <summary>
	/// The stored path is deleted before the prompt. If the user cancels, nothing is stored and the
	/// next Convert prompts again.
	/// </summary>
	public string[] SetConverter()
	{
		string[] converter = null;
		if (PlayerPrefs.HasKey("CONVERTER_PATH"))
			PlayerPrefs.DeleteKey("CONVERTER_PATH");
		
		converter = SFB.StandaloneFileBrowser.OpenFilePanel("Select Converter", string.Empty, new SFB.ExtensionFilter[] {new SFB.ExtensionFilter("Converter", new string[] {"exe"})}, false);
		if (converter != null && converter.Length > 0)
			PlayerPrefs.SetString("CONVERTER_PATH", converter[0]);
		
		return converter;
	}
}
