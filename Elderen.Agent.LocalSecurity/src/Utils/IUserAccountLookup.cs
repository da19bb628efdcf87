/*
 * Declares two lookups that convert between an account name and an integer RID, in opposite
 * directions.
 */
namespace Elderen.Agent.LocalSecurity.Utils
{
    public interface IUserAccountLookup
    {
        int GetRid(string accountName);
    }
    public interface IAccountNameLookup    {
        string GetAccountName(int LocalAccountRID);
    }
}
