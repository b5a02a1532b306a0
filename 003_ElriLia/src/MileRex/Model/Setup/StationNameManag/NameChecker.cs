using System;
using System.IO;
using MileRex.Model.Shared.Exceptions;
using MileRex.Model.Shared.Ini;
using MileRex.Model.Shared.Localization;
using MileRex.Model.Shared.UIInteraction;
using ElriLia.Model.Shared.Setup;

namespace MileRex.Model.Setup.StationNameManag
{
    /// <summary>
    /// The name of the station a distribution sets up, as its InstCfg.ini gives it.
    /// </summary>
    public class NameChecker
    {
        /// <summary>
        /// The station name of the run's distribution; a distribution without one stops the setup.
        /// </summary>
        public void CheckName(MessageEventArgs args, Action<UIInteractionCmd, MessageEventArgs> uiAction, out string stationName)
        {
            var instCfg = new InstCfgIni(Controller.Run.SetupDirectory);
            stationName = instCfg.StationName;
            if (!instCfg.Exists())
                throw new SetupParamException(Msg.StationCfgNotFound(Controller.Run.SetupDirectory));
            if (string.IsNullOrEmpty(stationName))
                throw new SetupParamException(Msg.StationNameEmpty);
        }

        /// <summary>
        /// When the station's folder is there already, asks the user whether to install into it and
        /// hands the folder and the answer on.
        /// </summary>
        public void CheckStationExist(string stationDirectory, Action<string, Results> onExists)
        {
            if (Directory.Exists(stationDirectory))
                onExists(stationDirectory, Controller.Run.UIInteraction.Result(Msg.StationExists(stationDirectory)));
        }
    }
}
