/*
 * Loads the saved registration-request file into RegistrationInfo objects and exposes the computer
 * code and computer info found in it. Read first clears all three public properties, then requires
 * a body root with a ver attribute. With readItems set, it maps each register element to one
 * RegistrationInfo built from its item name/value pairs. Any exception while reading or mapping is
 * caught and logged, so callers get empty results rather than an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MileRex.Model;
using MileRex.Model.Shared;
using ElriLia.Model;
using ElriLia.Model.Data;
using ElriLia.Model.Shared;
using NLog;
using Resources.References;

namespace Licensing;

///<summary>
///  Информация о отправленных заявках
///</summary>
class RegistrationReader
{
    private readonly Logger _logger;
    private string _version = null!;

    public RegistrationReader()
    {
        _logger = LogManager.GetCurrentClassLogger();
    }

    public void Read(bool readItems = false)
    {
        // Resetting first means every early return or caught exception leaves empty strings and an
        // empty list, not values from a previous call.
        ComputerCode = "";
        ComputerInfo = "";
        this.RegistrationItems = new List<RegistrationInfo>();

        var path = DirProvider.GetInfoRequestsFilePath();

        try
        {
            var xDocument = XmlFile.ReadXmlFile( path );

            if ( xDocument == null )
            {
                this._logger.Info( Strings.XmlNotFound,
                                   Path.GetFileName( path ) );

                return;
            }

            var xElement = xDocument.Element( "body" );

            var attribute = xElement?.Attribute( "ver" );

            // A missing body element or ver attribute returns silently, without logging, leaving
            // the reset values.
            if ( attribute == null )
            {
                return;
            }

            this._version = attribute.Value;

            if ( readItems )
            {
                // ToList runs eagerly and the list is assigned only when every register maps
                // without error, so one bad register discards them all. ComputerCode and
                // ComputerInfo may still hold values from registers mapped before it.
                this.RegistrationItems = xElement
                    .Elements( "register" )
                    .Select(m =>
                    {
                        var items = m.Elements( "item" );

                        // Keys come from the id of each item's name child and values from its
                        // value attribute. A duplicate or missing id makes ToDictionary throw into
                        // the catch.
                        var dictionary = items.ToDictionary(x => x.Element( "name" )?.Attribute( "id" )?.Value,
                                                             x => x.Attribute( "value" )?.Value);

                        // The dt attribute is required, since a missing one throws, and it is
                        // parsed with the current culture; dttm below is optional.
                        var tmpInfoRequestItem = new RegistrationInfo
                        { 
                            actts_start = DateTime.Parse(m.Attribute("dt")!.Value)
                        };

                        if ( m.Attribute( "dttm" ) != null )
                        {
                            tmpInfoRequestItem.actts_end = DateTime.Parse(m.Attribute("dttm")!.Value);
                        }

                        tmpInfoRequestItem.eid = dictionary["eid"]!;
                        // The property is overwritten per register, so with registers eid A then B
                        // it ends as B.
                        ComputerCode = tmpInfoRequestItem.eid;

                        // The indexer throws when a key is absent. Convert.ToInt32 turns a null
                        // value into 0 and non-numeric text into a FormatException.
                        tmpInfoRequestItem.productId = Convert.ToInt32(dictionary["ralvenor_connector_id"]);

                        // Keys read through TryGetValue are optional and leave the field unset;
                        // keys read through the indexer, such as controller or reg_num, are
                        // required.
                        if ( dictionary.TryGetValue( "status_from", out var requestStatus ) )
                        {
                            tmpInfoRequestItem.request_status = requestStatus;
                        }

                        tmpInfoRequestItem.operation_status = dictionary["controller"];
                        tmpInfoRequestItem.computerinfo = dictionary["computerinfo"];
                        ComputerInfo = tmpInfoRequestItem.computerinfo;

                        tmpInfoRequestItem.status_name = dictionary["status_name"]!;
                        tmpInfoRequestItem.info = dictionary["info"]!;

                        if ( dictionary.TryGetValue( "name", out var name ) )
                        {
                            tmpInfoRequestItem.name = name;
                        }

                        tmpInfoRequestItem.regnum = dictionary["reg_num"];
                        // A null reg_date value converts to DateTime.MinValue rather than failing.
                        tmpInfoRequestItem.regdate = Convert.ToDateTime( dictionary["reg_date"] );

                        tmpInfoRequestItem.request_kind = dictionary["request_kind"];
                        tmpInfoRequestItem.bannedAT_status_name = dictionary["bannedAT_status_name"];
                        tmpInfoRequestItem.bannedNewAT_status_name =
                            dictionary["bannedNewAT_status_name"];

                        if ( dictionary.TryGetValue( "issue_state", out var issueState ) )
                        {
                            tmpInfoRequestItem.issue_state = issueState;
                        }

                        if ( dictionary.TryGetValue( "potential_ei_number", out var potentialEinumber ) )
                        {
                            tmpInfoRequestItem.potential_ei_number = potentialEinumber;
                        }

                        if ( dictionary.TryGetValue( "trial_period", out var trialPeriod ) )
                        {
                            tmpInfoRequestItem.trial_period = trialPeriod;
                        }

                        if ( dictionary.TryGetValue( EiInfo.Ei1RequestAttribute, out var ei1Request) )
                        {
                            tmpInfoRequestItem.ei1Request = ei1Request;
                        }

                        return tmpInfoRequestItem;
                    })
                    .ToList();
            }
        }
        catch
        {
            // Any failure, including a missing required key or bad date, is only logged at Info
            // level and is not rethrown.
            this._logger.Info( Strings.CouldNotLoadFile,
                               Path.GetFileName( path ) );
        }
    }

    public string ComputerCode { get; set; }

    public string ComputerInfo { get; set; }

    public List<RegistrationInfo> RegistrationItems { get; set; }
}
