/*
 * Enumerates the four states a contract can be in, from inactive to success or failure.
 */
namespace Logic
{
    public enum ContractResult
    {
        Inactive,
        Running,
        Success,
        Failed
    }
}
