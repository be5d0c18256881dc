/*
 * Writes and reads SavedGameData as binary files under Application.persistentDataPath, each path
 * built as folder + "/" + filename + format, so callers pass a bare name such as "save1" and get
 * "save1.lwu". Save, Load and Exists build the path the same way, so Exists answers for the exact
 * file Load would open. Loading goes through a binder that turns away every type outside a small
 * allowed set before the formatter creates it.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;


public class SaveLoadManager
{
    private BinaryFormatter formatter;
    public readonly string format = ".lwu";

    public SaveLoadManager()
    {
        // One formatter and binder are made here and reused for every Save and Load call.
        formatter = new BinaryFormatter();
        formatter.Binder = new SaveDataBinder();
    }

    public void Save(string filename, SavedGameData data)
    {
        // FileMode.Create replaces any existing file of that name; the finally block closes the
        // stream even if Serialize throws.
        FileStream stream = new FileStream(Application.persistentDataPath + "/" + filename + format, FileMode.Create);
        try
        {
            formatter.Serialize(stream, data);
        }
        finally
        {
            stream.Close();
        }
    }


    public SavedGameData Load(string filename)
    {
        FileStream stream = null;
        try
        {
            // FileMode.Open throws when the file is missing, so callers can check Exists first;
            // the stream is closed on success and on failure before the exception goes back to the
            // caller.
            stream = new FileStream(Application.persistentDataPath + "/" + filename + format, FileMode.Open);
            SavedGameData data = (SavedGameData)formatter.Deserialize(stream);
            stream.Close();
            return data;
        }
        catch (System.Exception error)
        {
            if (stream != null)
                stream.Close();

            throw error;
        }
    }

    public bool Exists(string filename)
    {
        return File.Exists(Application.persistentDataPath + "/" + filename + format);
    }

    //Only lets the save data types be created when reading a save file
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            // Tries the assembly-qualified name first, then falls back to looking the bare type
            // name up in the assembly that holds SavedGameData.
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null)
                type = typeof(SavedGameData).Assembly.GetType(typeName, false);

            if (type != null && IsAllowed(type))
                return type;

            throw new SerializationException("Unexpected type in save file: " + typeName);
        }

        private static bool IsAllowed(System.Type type)
        {
            // Unwraps arrays of any depth, so BData[] is judged as BData.
            while (type.IsArray)
                type = type.GetElementType();

            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return true;

            // Walks outward through enclosing types, so Level.BData passes via Level then
            // SavedGameData, and SavedGameData passes on the first step.
            for (System.Type t = type; t != null; t = t.DeclaringType)
            {
                if (t == typeof(SavedGameData))
                    return true;
            }

            return false;
        }
    }
}
