/*
 * Contract for writing an object to a stream and reading back an object of a given type.
 */
using System.IO;

namespace Zenmetor.RuntimeDataProtection.Serialization
{
    public interface ISerializer
    {
        void Serialize(Stream stream, object obj);
        object Deserialize(Stream stream, System.Type type);
    }
}
