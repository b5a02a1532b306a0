using System.IO;

namespace ElriLia.Model.SupportRequest;

/// <summary>
/// A file attached to a support request.
/// </summary>
public class SupportRequestAttachment
{
    public SupportRequestAttachment(string fullPath)
    {
        FullName = fullPath;
        Name = Path.GetFileName(fullPath);
    }

    public string FullName { get; set; }

    public string Name { get; set; }
}
