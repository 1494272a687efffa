/*
 * Upload outcome codes: zero is success, the negative values are specific failures, and one means
 * unknown.
 */
using System.Web;

public enum UploadState
{
    Success=0,
    SizeLimitExceed=-1,
    TypeNotAllow=-2,
    FileAccessError=-3,
    NetworkError=-4,
    Unknown=1
}
