/*
 * Sets and reads a flag recording whether the security policy was applied.
 */
namespace ValteMex.Sftp.Shared
{
    public interface IRegistryHelper
    {
        void SetSecurityPolicyAppliedFlag();

        bool IsSecurityPolicyApplied();
    }
}
