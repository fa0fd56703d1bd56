/*
 * When the container scope initializes, registers the system folder's drivers\etc path with the
 * whitelist controls as a hidden item of file type.
 */
using System;
using System.IO;
using Calvotor.Abstractions.Whitelist;
using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Service.Av.Internal
{
	internal class EmbeddedWhitelistControlsService : IContainerScopeService
	{
		private readonly IWhitelistControls _whitelistControls;

		public EmbeddedWhitelistControlsService(IWhitelistControls whitelistControls)
		{
			Check.NotNull( whitelistControls, nameof( whitelistControls ) );

			_whitelistControls = whitelistControls;
		}

		public void Initialize()
		{
			// SpecialFolder.System gives the system directory, so the resulting path is
			// drivers\etc beneath it.
			var dirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers", "etc");
			_whitelistControls.AddHiddenItem(dirPath, WhitelistItemType.File);
		}
	}
}
