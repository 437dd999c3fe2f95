/*
 * Gives an entity a readable and writable Id of type TKey.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IEntity<TKey>
    {
        TKey Id { get; set; }
    }
}
