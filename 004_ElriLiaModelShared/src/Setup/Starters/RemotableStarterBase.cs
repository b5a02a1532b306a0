/*
 * Starter base that adds a files bag and supporting objects for starters that fetch distribution
 * files remotely. The parameterless constructor takes the distribution folder from the program
 * path and calls Init. Init creates the log temp-directory helper, the versions ini discovery and
 * the files bag through the factory. The bag receives DirectoryMap, whose getter creates the map
 * on first use and clears its Updates-Existing folder, so that clearing happens during
 * construction. Dispose releases the bag and the discovery object before the base.
 */
using System.IO;
using System.Runtime.CompilerServices;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Ini;
using ElriLia.Model.Shared.Logger;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup.FilesBags;

namespace ElriLia.Model.Shared.Setup.Starters
{
    public abstract class RemotableStarterBase<T, TFileItem, TFileItemsList> : StarterBase
        where T : FilesBagBase<TFileItem, TFileItemsList>
        where TFileItem : IFileItem
        where TFileItemsList : FileItemsListBase<TFileItem>, new()
    {
	    protected TempIOEntityTimedGrouped _logJournalTempDir;
	    protected VersionsIniDiscovery _versionsIniDiscovery;
        private VersionsIni _versionsIni;
        protected OSRouteMode _oSRouteMode;
        protected RenewIniList _renewIniList;
        protected T _filesBag;
        private readonly string _saveDistrPath;
        protected DirectoryMap _directoryMap;

        /// <summary>
        /// A starter of the current run; its distribution folders lie beside the program folder.
        /// </summary>
        protected RemotableStarterBase()
        {
            // GetDirectoryName of the full path gives the parent folder, e.g. C:\A\Prog gives
            // C:\A; with a trailing separator, C:\A\Prog\ gives C:\A\Prog.
            _saveDistrPath = Path.GetDirectoryName(Path.GetFullPath(_programPath));
            // Starts with an empty renew ini list, no versions ini and OS routing off.
            Init(_programPath, _saveDistrPath, new RenewIniList(), null, OSRouteMode.OSRouteModeOff);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init(string programPath, string saveDistrPath, RenewIniList renewIniList, VersionsIni versionsIni, OSRouteMode oSRouteMode)
        {
	        _logJournalTempDir = new TempIOEntityTimedGrouped(SimpleLogger.Default.LogDir);

			_versionsIni = versionsIni;
            _oSRouteMode = oSRouteMode;

            // Uses the _programPath field, which here equals the programPath argument.
            _versionsIniDiscovery = new VersionsIniDiscovery(_autoRenewIni, Path.Combine(_programPath, "IntermediaryPath"));
            _renewIniList = renewIniList;

            // Reading DirectoryMap here creates the map, and clears its Updates-Existing folder,
            // if no map was set yet.
            _filesBag = FilesBagFactory.NewUpdatesFilesBag<T, TFileItem, TFileItemsList>(_programId, ProgramLastVersion, DirectoryMap, _autoRenewIni, _renewIniList, _uiInteraction, _oSRouteMode);
        }

		/// <summary>
		/// Defines by an inheritor the value behind T (CurrentProgramVersionName and so on)
		/// instead of usingT. This is done because of ambiguity of switching between modes (x32/x64 - different clients).
		/// </summary>
		protected virtual string ProgramLastVersion
	    {
		    // Used both for the files bag and for creating the directory map, so an override
		    // changes both.
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get { return _autoRenewIni.CurrentProgramVersionName; }
	    }

	    protected DirectoryMap DirectoryMap
	    {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
		    {
			    // Created on first read only; a map assigned through the setter is used as is, and
			    // the Uninstall step is skipped.
			    if (_directoryMap == null)
			    {
				    _directoryMap = new DirectoryMap(_programId, _autoRenewIni, ProgramLastVersion, _renewIniList, _oSRouteMode, _saveDistrPath);

				    var existingUpdatesDir = Path.Combine(_directoryMap.TargetSaveDistrUpdateDirectory15, "Updates-Existing");

				    _directoryMap.Uninstall(existingUpdatesDir);
			    }

			    return _directoryMap;
		    }
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    set { _directoryMap = value; }
	    }

	    public VersionsIni VersionsIni
	    {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get { return _versionsIni; }
	    }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose()
        {
	        // The bag and discovery object are released before the base starter.
	        _filesBag.Dispose();
	        _versionsIniDiscovery.Dispose();
            base.Dispose();
        }
    }
}
