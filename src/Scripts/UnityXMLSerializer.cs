using System.IO;
using System.Xml.Serialization;
using XMLSerializer;
using UnityEngine;

public class UnityXMLSerializer {
    /// <summary>
    /// Relative path, so it resolves against the process working directory.
    /// </summary>
    public static string folderPath = @".\Assets\XMLData\";
    public static string extension = @".xml";

    /// <summary>
    /// Writes name.xml into folderPath, indented, replacing any existing file.
    /// </summary>
    public static void SerializeToFile<T>( T t, string name ) {
        string filePath = Path.Combine( folderPath, name + extension );

        string streamString = XMLTool.SerializeToXML<T>( t );

        SaveText( filePath, streamString );
    }

    public static T DeserializeFromFile<T>( string name ) {
        MakePath();

        string filePath = Path.Combine( folderPath, name + extension );

        // A missing file makes File.OpenText throw FileNotFoundException.
        string text = LoadXML( filePath );

        T result = XMLTool.DeserializeXML<T>( text );

        // Types implementing IFinalizeAfterSerialization get a call once deserialization has
        // finished.
        if( typeof( IFinalizeAfterSerialization ).IsAssignableFrom( typeof( T ) ) ) {
            ((IFinalizeAfterSerialization) (object) result).FinalizeAfterSerialization();
        }

        return result;
    }

    /// <summary>
    /// Writes the given text to a file, replacing the file if it already exists.
    /// </summary>
    static void SaveText( string fullPath, string text ) {
        MakePath();

        StreamWriter writer;
        FileInfo t = new FileInfo( fullPath );
        // Both branches leave a new, empty file for the writer.
        if( !t.Exists ) {
            writer = t.CreateText();
        } else {
            t.Delete();
            writer = t.CreateText();
        }

        writer.Write( text );
        writer.Close();
    }

    /// <summary>
    /// Creates the data folder if it does not exist.
    /// </summary>
    static void MakePath() {
        if( !Directory.Exists( folderPath ) ) {
            Directory.CreateDirectory( folderPath );
        }
    }

    /// <summary>
    /// Reads the whole contents of a file as text.
    /// </summary>
    static string LoadXML( string fullPath ) {
        StreamReader reader = File.OpenText( fullPath );
        string fileContents = reader.ReadToEnd();
        reader.Close();

        return fileContents;
    }
}
