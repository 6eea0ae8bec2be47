/*
 * Exercises protobuf-net. StartTest writes a Person with a nested Address to person.bin and reads
 * it back. Start runs Start3, which times opening levels-1.json and deserializing it as a
 * JsonLevelsPack. Relative file paths resolve against the process working directory.
 */
using System.IO;
using Assets.Scripts;
using Assets.Scripts.Test.Protobuf;
using JetBrains.Annotations;
using ProtoBuf;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Debug = UnityEngine.Debug;
using Application = UnityEngine.Application;
using System.Diagnostics;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public class ProtobufTest : MonoBehaviour
{
    [UsedImplicitly]
    private void StartTest()
    {
        var orig = new Person
        {
            Id = 12345,
            Name = "Fred",
            Address = new Address
            {
                Line1 = "Flat 1",
                Line2 = "The Meadows"
            }
        };
        
        Serialize("person.bin", orig);
        
        Assets.Scripts.Test.Protobuf.Person clone;
        using (FileStream fs = File.OpenRead("person.bin"))
        {
            clone = Serializer.Deserialize<Assets.Scripts.Test.Protobuf.Person>(fs);
        }
        
        Debug.Log("deserialized name: " + clone.Name);
    }

    public static void Serialize(string path, object obj)
    {
        using (FileStream file = File.Create(path))
        {
            Serializer.Serialize(file, obj); // protobuf-net magic	
        }
    }

    /// <summary>
    /// Writes into the Resources folder under Application.dataPath; File.Create throws if that
    /// folder does not exist.
    /// </summary>
    public static void SerializeToResources(string path, object obj)
    {
        using (FileStream file = File.Create(Application.dataPath + "/Resources/" + path))
        {
            Serializer.Serialize(file, obj); // protobuf-net magic	
        }
    }

    public void Start()
    {
        Start3();
    }

    public void Start1()
    {        
    }

    public void Start2()
    {
    }

    public void Start3()
    {
        // The stopwatch covers both opening the file and deserializing it; the result is
        // discarded.
        var watch = new Stopwatch();
        watch.Start();
        using (FileStream fs = File.OpenRead("levels-1.json"))
        {
            JsonLevelsPack trash = Serializer.Deserialize<JsonLevelsPack>(fs);
        }
        watch.Stop();
        
        MonoBehaviour.print("read + deserialize from protobuf: " + watch.ElapsedMilliseconds + "ms");
    }
}
