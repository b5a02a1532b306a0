using System.IO;
using System.Runtime.CompilerServices;
using Priledor.Exceptions;
using PriledorImplementClasses.ApiClasses.Exceptions;
using PriledorSetup.Model.Shared.Exceptions;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Agents;
using MileRex.Model.Shared.Enums;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Ext;
using MileRex.Model.Shared.Ftp;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.MMServices.RenewService.Events;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.Logger;
using ElriLia.Model.Shared.ProgramInfo.FileItems;
using ElriLia.Model.Shared.Setup.FilesBags;
using ElriLia.Model.Shared.Setup.Preparation;
using ElriLia.Model.Shared.Setup.Preparation.DirectoryMaps;
using ElriLia.Model.Shared.Setup.Releaser;
using ElriLia.Model.Shared.Setup.Starters.Methods;
using ElriLia.Model.Shared.Setup.Starters.Process;
using ElriLia.Model.Shared.Setup.Starters.Process.Assets.Interfaces;
using ElriLia.Shared.Extensions;

namespace ElriLia.Model.Shared.Setup.Starters
{
    /// <summary>
    /// Base for starters that compare local update files with an FTP distribution. The constraints
    /// tie the files bag, its item type and its list type together so the bag can build both lists.
    /// </summary>
    public abstract class RemotableStarterBase<T, TFileItem, TFileItemsList> : StarterBase
        where T : FilesBagBase<TFileItem, TFileItemsList>
        where TFileItem : IFileItem
        where TFileItemsList : FileItemsListBase<TFileItem>, new()
    {
	    protected TempIOEntityTimedGrouped _logJournalTempDir;
	    private VersionsIniDiscovery _versionsIniDiscovery;
        private VersionsIni _versionsIni;
        protected OSRouteMode _oSRouteMode;
        protected RenewIniList _renewIniList;
        protected T _filesBag;
        private readonly string _saveDistrPath;
        private DirectoryMap _directoryMap;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init(string programPath, string saveDistrPath, RenewIniList renewIniList, VersionsIni versionsIni, OSRouteMode oSRouteMode)
        {
	        _logJournalTempDir = new TempIOEntityTimedGrouped(SimpleLogger.Default.LogDir);

			_versionsIni = versionsIni;
            _oSRouteMode = oSRouteMode;

            _versionsIniDiscovery = new VersionsIniDiscovery(Path.Combine(_programPath, "IntermediaryPath"), false);
            _renewIniList = renewIniList;

            // Reading DirectoryMap here builds the map on first access, with the uninstall step
            // that goes with it.
            _filesBag = FilesBagFactory.NewUpdatesFilesBag<T, TFileItem, TFileItemsList>(_programId, ProgramLastVersion, DirectoryMap, _autoRenewIni, _renewIniList, _uiInteraction, _oSRouteMode);
        }

		/// <summary>
		/// Defines by an inheritor the value behind T (CurrentProgramVersionName and so on)
		/// instead of usingT. This is done because of ambiguity of switching between modes (x32/x64 - different clients).
		/// </summary>
		protected virtual string ProgramLastVersion
	    {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get { return _autoRenewIni.CurrentProgramVersionName; }
	    }

	    protected DirectoryMap DirectoryMap
	    {
		    [MethodImpl(MethodImplOptions.NoInlining)]
		    get
		    {
			    // Lazy build: only the first read creates the map and uninstalls the
			    // "Updates-Existing" folder under the update directory. A map set through the
			    // setter skips that step.
			    if (_directoryMap == null)
			    {
				    _directoryMap = new DirectoryMap(_autoRenewIni, _programPath, _programId);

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
	        // Assumes Init has run, because both fields are assigned only there. The files bag
	        // disposes its FTP navigator.
	        _filesBag.Dispose();
	        _versionsIniDiscovery.Dispose();
            base.Dispose();
        }
    }
}
