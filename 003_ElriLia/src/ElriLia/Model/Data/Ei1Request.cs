/*
 * Wraps a request body string, treating exactly "-1" as the empty marker.
 */
namespace ElriLia.Model.Data;

public class Ei1Request
{
    public string RequestBody { get; set; }

    public bool IsEmpty()
    {
        return RequestBody == "-1";
    }
}
