/*
 * Chooses whether a file is opened or shared.
 */
namespace ZalteDor.Helpers.Enums;

public enum FileAction
{
    Open,
    Share
}
