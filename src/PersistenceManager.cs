/*
 * Reads and writes one GameData per save slot and a single GameSettings object as XML files in the
 * parent folder of Application.dataPath. Each slot maps to a file name by lowercasing its name,
 * e.g. a slot named Slot1 becomes saveslot_slot1.xml. Loading falls back to a fresh default object
 * on any exception thrown while reading or parsing. Saving recreates the file on every call.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;

public class PersistenceManager : MonoBehaviour {
	
	public static string DataFolder {
		get {
			return Application.dataPath+"/..";
		}
	}
	
	public static GameData LoadGameData(SaveSlot saveSlot) {
		string path 		= DataFolder+"/saveslot_"+saveSlot.ToString().ToLower()+".xml";
		
		try {
			XmlSerializer serializer 	= new XmlSerializer(typeof(GameData));
			StreamReader reader 		= new StreamReader(path);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// A null XmlResolver stops the reader from resolving external resources such as DTDs,
			// and CloseInput makes disposing the XmlReader close the underlying stream.
			readerSettings.XmlResolver	= null;
			readerSettings.CloseInput	= true;
			System.Object obj;
			using(XmlReader xmlReader = XmlReader.Create(reader.BaseStream, readerSettings)) {
				obj 					= serializer.Deserialize(xmlReader);
			}
			return (GameData)obj;
		} catch {
			Debug.LogWarning("No save file for slot:"+saveSlot.ToString()+" generated blank save");
			GameData gameData 			= new GameData();
			gameData.NewGame			= true;
			gameData.init();

			return gameData;
		}
	}
	
	public static void ClearGameData(SaveSlot saveSlot) {
		// Writes a freshly initialised NewGame save over the slot file, so a later LoadGameData
		// reads it back instead of falling back.
		GameData gameData 	= new GameData();
		gameData.NewGame	= true;
		gameData.init();
		
		SaveGameData(gameData, saveSlot);
		
	}
	
	public static void SaveGameData(GameData theGameData, SaveSlot saveSlot) {
		string path 	= DataFolder+"/saveslot_"+saveSlot.ToString().ToLower()+".xml";
		XmlSerializer serializer 	= new XmlSerializer(typeof(GameData));
		// FileMode.Create truncates an existing file. Text is written as UTF-16
		// (Encoding.Unicode), and closing the writer flushes it and closes the stream.
		Stream stream 				= new FileStream(path, FileMode.Create);
		XmlWriter writer 			= new XmlTextWriter(stream, Encoding.Unicode );
		
		serializer.Serialize(writer, theGameData);
		writer.Close();
	}
	
	public static GameSettings LoadGameSettings() {
		string path 		= DataFolder+"/settings.xml";
		
		try {
			XmlSerializer serializer 	= new XmlSerializer(typeof(GameSettings));
			StreamReader reader 		= new StreamReader(path);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.XmlResolver	= null;
			readerSettings.CloseInput	= true;
			System.Object obj;
			using(XmlReader xmlReader = XmlReader.Create(reader.BaseStream, readerSettings)) {
				obj 					= serializer.Deserialize(xmlReader);
			}
			return (GameSettings)obj;
		} catch {
			Debug.LogWarning("No save file for GameSettings generated blank");
			// Unlike the GameData fallback, the default settings get no init call.
			return new GameSettings();
		}		
	}
	
	public static void SaveGameSettings(GameSettings settings) {
		string path 	= DataFolder+"/settings.xml";
		
		settings.isDirty = false;
		
		XmlSerializer serializer 	= new XmlSerializer(typeof(GameSettings));
		Stream stream 				= new FileStream(path, FileMode.Create);
		XmlWriter writer 			= new XmlTextWriter(stream, Encoding.Unicode );
		
		serializer.Serialize(writer, settings);
		writer.Close();			
	}
}
