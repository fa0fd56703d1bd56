/*
 * Persists the list of finished VPN sessions as one JSON file, at the path given by the locations
 * provider, passing bytes through ObjectProtector streams on both write and read. Load and save
 * take the same lock, so one instance never reads while it writes. Any exception in either is
 * logged and reported, not thrown. Load then returns null, as it also does when the file does not
 * exist. Save replaces the whole file with the given sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using NLog;
using Suite.Common.Vpn.Statistics;
using Suite.Service.Vpn.Config;

namespace Suite.Service.Vpn.Statistics
{
	internal sealed class VpnCompletedSessionsInfoStorage : IVpnCompletedSessionsInfoStorage
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		public VpnCompletedSessionsInfoStorage( ILocationsProvider locationsProvider, IFileSystem fileSystem )
		{
			Check.NotNull( locationsProvider, nameof( locationsProvider ) );
			Check.NotNull( fileSystem, nameof( fileSystem ) );
			m_LocationsProvider = locationsProvider;
			m_FileSystem        = fileSystem;
			m_LockObject        = new object();
		}

		public IEnumerable< VpnSessionInfo > LoadSessions()
		{
			try
			{
				lock ( m_LockObject )
				{
					// The path is read on every call inside the lock, so a changed location
					// applies to the next load or save.
					string sessionsFile = m_LocationsProvider.SessionsFile;
					if ( m_FileSystem.File.Exists( sessionsFile ) )
					{
						using Stream fileStream             = m_FileSystem.FileStream.Create( sessionsFile, FileMode.Open, FileAccess.Read, FileShare.Read );
						using Stream readProtectedMemStream = ObjectProtector.CreateExposingStream( fileStream );
						// The return sits inside both using scopes, so the streams are disposed
						// only after the whole list has been read.
						return ObjectFormatter.ReadJson< IImmutableList< VpnSessionInfo > >( readProtectedMemStream );
					}
				}
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, CultureInfo.InvariantCulture, "Failed to {0}.", nameof( VpnCompletedSessionsInfoStorage ) + '.' + nameof( LoadSessions ) );
				ExceptionPolicy.ReportException( ex );
			}

			return null;
		}

		public void SaveSessions( [NotNull] IEnumerable< VpnSessionInfo > sessions )
		{
			try
			{
				lock ( m_LockObject )
				{
					// FileMode.Create truncates an existing file, so earlier sessions survive only
					// if the caller includes them in the sequence.
					string sessionsFile = m_LocationsProvider.SessionsFile;
					using Stream fileStream            = m_FileSystem.FileStream.Create( sessionsFile, FileMode.Create, FileAccess.Write, FileShare.Write );
					using Stream writeProtectedStream = ObjectProtector.CreateProtectingStream( fileStream );
					ObjectFormatter.WriteJson( sessions, writeProtectedStream );
				}
			}
			catch ( Exception ex )
			{
				Logger.Error( ex, CultureInfo.InvariantCulture, "Failed to {0}.", nameof( VpnCompletedSessionsInfoStorage ) + '.' + nameof( SaveSessions ) );
				ExceptionPolicy.ReportException( ex );
			}
		}

		private readonly ILocationsProvider m_LocationsProvider;
		private readonly IFileSystem        m_FileSystem;
		/// <summary>
		/// Guards every file access of this instance; other instances or processes are not covered.
		/// </summary>
		private readonly object             m_LockObject;
	}
}
