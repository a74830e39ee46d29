/*
 * Lists the verb categories a spoken command falls into, with Undefinied as the fallback.
 */
namespace ZalteDor.Services.Speech.Enums;

public enum Actions
{
    Navigate,
    Show,
    Give,
    Create,
    Edit,
    Activate,
    Deactivate,
    Disconect,
    Undefinied
}
