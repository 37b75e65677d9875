/*
 * Exposes one accessor returning a CommandMB90574 bound to the same device type T.
 */
namespace SeltaVia.mb90574based
{
    public interface IWithCommand<T> where T : MB90574Based
    {
        CommandMB90574<T> GetAfterAckCommand();
    }
}
