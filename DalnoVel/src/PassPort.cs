/*
 * Declares the PassPort class in the DalnoVel namespace, with no members.
 */
namespace DalnoVel
{
    public class PassPort
    {
    }
}
