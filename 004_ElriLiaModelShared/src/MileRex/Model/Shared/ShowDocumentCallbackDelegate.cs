namespace MileRex.Model.Shared;

/// <summary>
/// Called by the host program to show a document named in the news.
/// </summary>
public delegate void ShowDocumentCallbackDelegate(string fileName);
