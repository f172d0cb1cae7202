namespace CaldaVan.AxisMediaControl.Data
{
    /// <summary>
    /// The stream a camera's MediaType property names.
    /// </summary>
    public enum AXISMEDIACONTROL_MediaType
    {
        idDefaultMediaStream,
        idMJPEGStream,
        idMPEG4Stream,
        idH264Stream,
        idH265Stream
    }
}
