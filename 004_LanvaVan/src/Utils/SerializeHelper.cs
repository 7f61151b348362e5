using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace LanvaVan.Utils
{
    /// <summary>
    /// Binary serialization: deep copies, and objects written to and read from files and streams.
    /// </summary>
    public static class SerializeHelper
    {
        /// <summary>
        /// Copies an object (and all it refers to) through the binary formatter, in the Clone
        /// streaming state.
        /// </summary>
        public static T Clone<T>(this T obj)
        {
            return Clone(obj, StreamingContextStates.Clone, null);
        }

        /// <summary>
        /// Copies an object through the binary formatter; the state and the additional context
        /// reach the serialization callbacks of the objects copied.
        /// </summary>
        public static T Clone<T>(T obj, StreamingContextStates state, object additional)
        {
            if (obj == null)
            {
                return default(T);
            }
            BinaryFormatter formatter = new BinaryFormatter(null, new StreamingContext(state, additional));
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        public static void Serialize(Stream stream, object obj)
        {
            new BinaryFormatter().Serialize(stream, obj);
        }

        public static void Serialize(string fileName, object obj)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                Serialize(stream, obj);
            }
        }

        public static void Serialize<T>(string fileName, T obj)
        {
            Serialize(fileName, (object)obj);
        }

        public static T Deserialize<T>(Stream stream)
        {
            return Deserialize<T>(stream, (SerializationBinder)null);
        }

        public static T Deserialize<T>(Stream stream, SerializationBinder binder)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = binder;
            return (T)formatter.Deserialize(stream);
        }

        /// <summary>
        /// Reads one object from the stream with the given formatter, reporting the share of the
        /// stream read so far as a percentage. The stream is left right after the object.
        /// </summary>
        public static T Deserialize<T>(Stream stream, BinaryFormatter formatter, ProgressChangedEventHandler progress)
        {
            if (progress == null)
            {
                return (T)formatter.Deserialize(stream);
            }
            return (T)formatter.Deserialize(new ProgressStream(stream, progress));
        }

        public static T Deserialize<T>(string fileName)
        {
            return Deserialize<T>(fileName, null);
        }

        public static T Deserialize<T>(string fileName, SerializationBinder binder)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Deserialize<T>(stream, binder);
            }
        }

        /// <summary>
        /// Writes an object to a file in the binary format.
        /// </summary>
        public static void SerializeBinaryformat(string fileName, object obj)
        {
            Serialize(fileName, obj);
        }

        /// <summary>
        /// Reads an object from a file in the binary format.
        /// </summary>
        public static object DeserializeBinaryformat(string fileName)
        {
            return Deserialize<object>(fileName);
        }

        /// <summary>
        /// Passes reads to the stream below and reports each whole percent reached.
        /// </summary>
        private sealed class ProgressStream : Stream
        {
            private readonly Stream _inner;
            private readonly ProgressChangedEventHandler _progress;
            private int _lastPercent = -1;

            public ProgressStream(Stream inner, ProgressChangedEventHandler progress)
            {
                _inner = inner;
                _progress = progress;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read = _inner.Read(buffer, offset, count);
                long length = _inner.Length;
                int percent = length > 0 ? (int)(_inner.Position * 100 / length) : 100;
                if (percent != _lastPercent)
                {
                    _lastPercent = percent;
                    _progress(this, new ProgressChangedEventArgs(percent, null));
                }
                return read;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return _inner.CanSeek; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { return _inner.Length; } }

            public override long Position
            {
                get { return _inner.Position; }
                set { _inner.Position = value; }
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                return _inner.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }
        }
    }
}
