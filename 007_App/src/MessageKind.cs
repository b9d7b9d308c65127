namespace App
{
    /// <summary>
    /// What a picker field asks the camera or a file picker for. The value is the request code the
    /// screen's OnActivityResult routes on: XmlDocumentActivity takes the camera photo (10), picked
    /// files (11) and picked images, checked with their file names (35); ScribbleActivity takes 16
    /// and AnnotationActivity 17. No screen routes 12: StartCapture, the only starter of
    /// PickDocument, has no caller.
    /// </summary>
    public enum MessageKind : int
    {
        CapturePhoto = 10,
        PickFiles = 11,
        PickDocument = 12,
        Error = 16,
        ImageCapture = 17,
        PickImage = 35,
    }
}
