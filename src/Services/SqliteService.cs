/*
 * Opens one SQLite file lazily and creates a table the first time each type is touched. Every
 * public call goes through Table, so callers never create tables themselves.
 */
using SQLite;

namespace ZalteDor.Services;

/// <summary>
/// The app's local store: one sqlite-net database in the app data folder; a table is created the
/// first time its type is used.
/// </summary>
public static class SqliteService
{
    /// <summary>
    /// Created on first use, then shared by every call.
    /// </summary>
    private static SQLiteAsyncConnection connection;
    /// <summary>
    /// The types whose table has already been created during this run.
    /// </summary>
    private static readonly HashSet<Type> tables = new();

    private static async Task<SQLiteAsyncConnection> Table(Type type)
    {
        connection ??= new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, "zaltedor.db3"));
        // HashSet.Add returns true only the first time a type is seen, so CreateTableAsync runs
        // once per type in each run of the app. That call creates the table if the file does not
        // have it yet.
        if (tables.Add(type))
        {
            await connection.CreateTableAsync(type);
        }
        return connection;
    }

    public static async Task<T> GetFirstOrDefaultAsync<T>() where T : new()
        => await (await Table(typeof(T))).Table<T>().FirstOrDefaultAsync();

    public static async Task<List<T>> GetAllAsync<T>() where T : new()
        => await (await Table(typeof(T))).Table<T>().ToListAsync();

    public static async Task<int> InsertAsync(object item)
        => await (await Table(item.GetType())).InsertAsync(item);

    /// <summary>
    /// The type is passed explicitly, so all items go to T's table whatever their runtime type.
    /// </summary>
    public static async Task<int> InsertAllAsync<T>(IEnumerable<T> items)
        => await (await Table(typeof(T))).InsertAllAsync(items, typeof(T));

    public static async Task<int> DeleteAsync(object item)
        => await (await Table(item.GetType())).DeleteAsync(item);

    /// <summary>
    /// Deletes every row of T's table but keeps the table itself.
    /// </summary>
    public static async Task<int> ClearAllAsync<T>()
        => await (await Table(typeof(T))).DeleteAllAsync<T>();
}
