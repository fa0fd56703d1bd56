/*
 * Records which device and user the product is running for. It writes the device hash, user ID,
 * e-mail and admin flag as labelled lines to a file in the diagnostics backup. The values come
 * from two services injected through composition and kept in fields. Writing does not use the
 * cancellation token.
 */
using System.IO;
using System.IO.Abstractions;
using System.Text;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Composition.DependencyInjection;
using Foundation.Diagnostics.Backup;
using Foundation.ErrorTracking;
using Foundation.Logging;
using Foundation.Sdk;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable CA1812
namespace Foundation.Diagnostics.Gatherers;

[Compose(typeof(IFilesGatherer))]
[Priority(AssemblyPriorities.Diagnostics)]
internal sealed class UserInfoGatherer : FileGathererBase
{
    private readonly IProductInstance _productInstance;
    private readonly IUserInfoProvider _userInfoProvider;

    public UserInfoGatherer(IFileSystem fileSystem, IProductInstance productInstance, IUserInfoProvider userInfo)
        : base(fileSystem)
    {
        _productInstance = Check.NotNull(productInstance, nameof(productInstance));
        _userInfoProvider = Check.NotNull(userInfo, nameof(userInfo));
    }

    protected override string DiagnosticsResultFileName => "eraidentity.txt";

    protected async override Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup, CancellationToken token)
    {
        var file = GenerateFileInfo(backup, DiagnosticsResultFileName);
        using var stream = file.CreateAsyncWrite();
        using var writer = new StreamWriter(stream, Encoding.UTF8, 4096);

        // Each value goes out as a "Label: value" line. A null value leaves just the label,
        // because string concatenation treats null as empty.
        await writer.WriteLineAsync("Device: " + _productInstance.DeviceHash.Value).ConfigureAwait(false);
        await writer.WriteLineAsync("UserID: " + _userInfoProvider.UserId).ConfigureAwait(false);
        await writer.WriteLineAsync("UserEmail: " + _userInfoProvider.UserEmail).ConfigureAwait(false);
        // The bool is formatted by its ToString, so the line reads "IsAdmin: True" or "IsAdmin:
        // False".
        await writer.WriteLineAsync(string.Format("IsAdmin: {0}", _userInfoProvider.IsAdmin)).ConfigureAwait(false);

        return new FileGathererEntry(file, string.Empty);
    }
}
