/*
 * Base types for Assimp converters: Process consumes a scene, and the generic form exposes the
 * converted result through Object.
 */
using Assimp;

namespace Obsolute
{
    public abstract class AssimpConverter<T> : AssimpConverter
    {
        public virtual T Object { get; protected set; }
    }

    public abstract class AssimpConverter
    {
        public abstract void Process(Scene scene);
    }

}
