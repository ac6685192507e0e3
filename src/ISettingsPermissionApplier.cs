/*
 * Applies permissions to a settings file and reports failures through an ErrorLogger.
 */
namespace ValteMex.Sftp.Shared
{
    public interface ISettingsPermissionApplier
    {
        void Apply(string filePath, ErrorLogger errorLogger);
    }
}
