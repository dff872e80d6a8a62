/*
 * Pairs a path string with a stream, and declares an abstract method that returns an array of
 * these pairs.
 */
using System.IO;

public class SaveLoadEntry
{
    public string path;
    public Stream stream;
}

public abstract class IVisionProject
{
    public abstract SaveLoadEntry[] GetEntries();
}
