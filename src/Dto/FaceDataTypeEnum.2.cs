namespace FenroDor.Dto
{
    public enum FaceDataTypeEnum : int
    {
        DATA_TYPE_PATH = 0,
        DATA_TYPE_STREAM = 1,
    }
}
