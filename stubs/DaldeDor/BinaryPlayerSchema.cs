// Stand-in for the simulator's DaldeDor.Units.Recorder package: reads back the object that
// BinarySerializer wrote to a file, with the same align.
using System.IO;
using DaldeDor.Serializer.Binary;

namespace DaldeDor.Units.Recorder;

public class BinaryPlayerSchema(string path, Type? type, int align) : IAsyncDisposable
{
    private readonly FileStream _stream = new(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true);

    /// <summary>
    /// A new instance of the type read from the file; null when no type was given.
    /// </summary>
    public async Task<object?> ReadAsync()
    {
        if (type == null)
            return null;
        var bytes = new byte[_stream.Length];
        await _stream.ReadExactlyAsync(bytes);
        return new BinarySerializer(align, true).Decode(bytes, type);
    }

    public ValueTask DisposeAsync() => _stream.DisposeAsync();
}
