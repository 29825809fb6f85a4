/*
 * Converts the current ghost recording and replay in Blackboard.settings to and from the XML
 * strings kept in those same settings.
 */
using UnityEngine;
using System.Xml.Serialization;
using XMLSerializer;

public class SerializeGhost {
	public static void SerializeCurrentRecording() {
		Blackboard.settings.ghostRecordXml = XMLTool.SerializeToXML( Blackboard.settings.ghostRecord, false );
	}

	public static void DeserializeCurrentReplay() {
		Blackboard.settings.ghostReplay = XMLTool.DeserializeXML<Ghost>( Blackboard.settings.ghostReplayXml );
	}
}
