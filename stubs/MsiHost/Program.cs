// Runs two custom actions of Calvotor.Sdk.Setup.Actions as msiexec would, each in an immediate
// session with the properties it reads: CopyFile on files under a folder this run makes (and
// removes), and CheckIsServerOs.
using System;
using System.IO;
using MsiHost;

const string Actions = "Calvotor.Sdk.Setup.Actions!Calvotor.Sdk.Setup.Actions.CustomActions.";

var folder = Path.Combine(Path.GetTempPath(), "MsiHost-" + Guid.NewGuid().ToString("N"));
Directory.CreateDirectory(folder);
try
{
    var source = Path.Combine(folder, "source.txt");
    var destination = Path.Combine(folder, "copy.txt");
    File.WriteAllText(source, "copied by the CopyFile custom action");

    var copy = new InstallerSession();
    copy.Properties["Source"] = source;
    copy.Properties["Dest"] = destination;
    var copyResult = copy.RunCustomAction(Actions + "CopyFile");
    Console.WriteLine($"CopyFile: {copyResult}; {destination} exists: {File.Exists(destination)}");

    var serverOs = new InstallerSession();
    var serverOsResult = serverOs.RunCustomAction(Actions + "CheckIsServerOs");
    serverOs.Properties.TryGetValue("IsServerOs", out var isServerOs);
    Console.WriteLine($"CheckIsServerOs: {serverOsResult}; IsServerOs = '{isServerOs}'");
}
finally
{
    Directory.Delete(folder, recursive: true);
}
