using System;

namespace ElriLia.Model.Data;

/// <summary>
/// One registration request sent, as the requests file keeps it.
/// </summary>
public class RegistrationInfo
{
    public DateTime actts_start;
    public DateTime actts_end;
    public string eid;
    public int productId;
    public string request_status;
    public string operation_status;
    public string computerinfo;
    public string status_name;
    public string info;
    public string name;
    public string regnum;
    public DateTime regdate;
    public string request_kind;
    public string bannedAT_status_name;
    public string bannedNewAT_status_name;
    public string issue_state;
    public string potential_ei_number;
    public string trial_period;
    public string ei1Request;
}

public static class EiInfo
{
    /// <summary>The item of a register that holds its Ei1 request.</summary>
    public const string Ei1RequestAttribute = "ei1_request";
}
