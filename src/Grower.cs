/*
 * Network base whose Produce and Age hooks do nothing until overridden.
 */
using Unity.Netcode;

namespace NorteNor;

public class Grower : NetworkBehaviour
{
    internal virtual void Produce()
    {
    }
    internal virtual void Age()
    {

    }
}
