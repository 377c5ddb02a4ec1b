namespace FenroDor.Dto
{
    /// <summary>
    /// DATA_TYPE_PATH and DATA_TYPE_FILE share the value 0, so a check against either one matches
    /// the same input.
    /// </summary>
    public enum FaceDataTypeEnum : int
    {
        DATA_TYPE_PATH = 0,
        /// <summary>
        /// Face data is expected as a data URI such as "data:image/png;base64,..." because the
        /// extension and payload are parsed from it.
        /// </summary>
        DATA_TYPE_STREAM = 1, //Image data needs to be provided in <b>binary form</b> encoded into <b>base64 string</b>
        DATA_TYPE_FILE = 0
    }
}
