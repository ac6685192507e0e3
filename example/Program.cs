/*
 * Configures the SFTP server from the command line, reads the settings back to print them and to
 * check a right and a wrong password, then installs, starts, stops and uninstalls the service,
 * printing each call's result.
 */
using System;

namespace ValteMex.Sftp.Shared.Example
{
    /// <summary>
    /// Usage: root-directory binding-addresses(comma separated) user-name password
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var controller = new SftpServerController();

            // Starting from the stored settings keeps every field the arguments do not set, while
            // the user list is replaced rather than added to.
            SftpServerSettings settings = controller.GetSettings();
            settings.RootDirectory = args[0];
            settings.BindingAddresses = args[1].Split(',');
            settings.Users = new SftpUsers();
            settings.Users.Add(args[2], args[3]);
            controller.SetSettings(settings);

            // Read back after saving, so the printed values are the stored ones and not just the
            // local object.
            settings = controller.GetSettings();
            Console.WriteLine("Root directory: " + settings.RootDirectory);
            Console.WriteLine("Binding addresses: " + String.Join(",", settings.BindingAddresses));
            Console.WriteLine("Password validates: " + settings.Users.Validate(args[2], args[3]));
            Console.WriteLine("Wrong password validates: " + settings.Users.Validate(args[2], args[3] + "x"));

            Console.WriteLine("Install: " + controller.Install());
            Console.WriteLine("Start: " + controller.Start());
            Console.WriteLine("Running: " + controller.IsRunning);
            Console.WriteLine("Bound addresses: " + String.Join(",", controller.BoundAddressStrings));
            Console.WriteLine("Stop: " + controller.Stop());
            Console.WriteLine("Uninstall: " + controller.Uninstall());
        }
    }
}
