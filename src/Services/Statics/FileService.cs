/*
 * Lists the user's server documents, fetches one file's base64 content, writes it into a cache
 * subfolder and hands it to the platform launcher or share sheet. It also sends a signature stored
 * in SQLite to sign a document. Open and share follow the same path: GetFile, then OpenShare. A
 * missing file content ends the path silently. Init empties the cache subfolder so files from an
 * earlier session do not remain.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Services.Statics;

/// <summary>
/// The server's documents: the user's list, a file's content, opened or shared from the cache folder, and signed with the
/// signature stored by SignPage.
/// </summary>
public static class FileService
{
    /// <summary>
    /// Resolved from the service helper on every use, not kept in a field.
    /// </summary>
    private static INetworkService Network => ServicesHelpers.GetService<INetworkService>();

    private static string Folder => Path.Combine(FileSystem.CacheDirectory, "Documents");

    /// <summary>
    /// Drops the files an earlier session downloaded, so another user never finds them.
    /// </summary>
    public static void Init()
    {
        // The delete is recursive and removes the folder with all its files. OpenShare recreates
        // the folder when needed.
        if (Directory.Exists(Folder))
            Directory.Delete(Folder, true);
    }

    public static async Task<List<DocumentContent>> GetDocuments()
        => (await Network.Get<DocumentResponse, DocumentsRequest>(new() { id_user = Settings.User.Id_User.ToInt(), tipo = "E" }, Endpoints.requestDoc, true))?.list ?? [];

    public static Task<DocumentResponse> GetFile(DocumentContent doc, string tipo, int idUser)
        => Network.Get<DocumentResponse, DocumentsRequest>(new() { id = doc.Metadata.IdElement.ToString(), id_user = idUser, tipo = tipo, doc = doc.IdDocument }, Endpoints.requestDoc, true);

    public static async Task OpenShare(DocumentResponse file, DocumentMetadata metadata, FileAction action)
    {
        Directory.CreateDirectory(Folder);
        // GetFileName keeps only the last path segment of the name. A file with the same name
        // overwrites the earlier one.
        string path = Path.Combine(Folder, Path.GetFileName(metadata.Name));
        // The content arrives as base64. Invalid base64 makes Convert throw, and nothing is
        // opened.
        await File.WriteAllBytesAsync(path, Convert.FromBase64String(file.bin));

        // Any action other than Open goes to the share sheet.
        if (action == FileAction.Open)
            await Launcher.OpenAsync(new OpenFileRequest(metadata.Name, new ReadOnlyFile(path, metadata.MimeType)));
        else
            await Share.RequestAsync(new ShareFileRequest(metadata.Name, new ShareFile(path, metadata.MimeType)));
    }

    public static Task OpenFile(DocumentContent doc, string tipo, int idUser) => GetAndOpenShare(doc, tipo, idUser, FileAction.Open);

    public static Task ShareFile(DocumentContent doc, string tipo, int idUser) => GetAndOpenShare(doc, tipo, idUser, FileAction.Share);

    private static async Task GetAndOpenShare(DocumentContent doc, string tipo, int idUser, FileAction action)
    {
        var file = await GetFile(doc, tipo, idUser);
        // A null response or content ends here with no message to the user.
        if (file?.bin != null)
            await OpenShare(file, doc.Metadata, action);
    }

    /// <summary>
    /// Null, after telling the user, when no signature is stored.
    /// </summary>
    public static async Task<SignatureResponse> SignFile(DocumentContent doc)
    {
        var stored = await SqliteService.GetFirstOrDefaultAsync<SignatureModel>();
        // Covers both no stored row and a row whose signature is empty.
        if (string.IsNullOrEmpty(stored?.signature))
        {
            BaseContentPage.ShowMessage(Documents.Error_SignNotExist);
            return null;
        }

        // Reuses the stored signature, with the document's ids and the same "E" type used for the
        // list.
        SignatureModel sign = new() { id = doc.Metadata.IdElement.ToString(), tipo = "E", doc = doc.IdDocument, signature = stored.signature };
        return await Network.Get<SignatureResponse, SignatureRequest>(new(sign), Endpoints.signDoc, true);
    }
}
