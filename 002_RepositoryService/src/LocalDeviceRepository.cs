/*
 * Reads and writes lists of LocalDeviceModel in a password-protected LiteDB file whose path each
 * call supplies. Both methods hold one semaphore while they overwrite the shared connection string
 * and open the database, so only one load or save runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenbeNor.Domain;
using LiteDB;

namespace RepositoryService
{
    public class LocalDeviceRepository : ILocalDeviceRepository
    {
        private const string _pwd = "YOUR_DB_PASSWORD";
        private readonly SemaphoreSlim _locker = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Both methods overwrite this default with their own dbPath before opening a database.
        /// </summary>
        private string _connStr = $"Filename={System.Environment.CurrentDirectory}\\export.xgf; Password={_pwd}";
        public LocalDeviceRepository()
        {
            // This changes the process-wide mapper, so every LiteDatabase built with
            // BsonMapper.Global below uses this Id mapping.
            var map = BsonMapper.Global;
            map.Entity<LocalDeviceModel>()
                .Id(d => d.Id, true); //设置guid
        }
        public async Task<List<LocalDeviceModel>?> GetLocalDevicesAsync(string dbPath)
        {
            try
            {
                // The lock also guards _connStr, which each call rewrites before its Task.Run
                // reads it.
                _locker.Wait();
                _connStr = $"Filename={dbPath}; Password={_pwd}";
               return await Task.Run(() =>
                {
                    using var db = new LiteDatabase(_connStr, LiteDB.BsonMapper.Global);
                    var dbCollection = db.GetCollection<LocalDeviceModel>("DeviceModel", BsonAutoId.ObjectId);
                    var data = dbCollection.FindAll();
                    return data.ToList();
                });
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
                // Null means the read failed; an existing file with no devices gives an empty list
                // instead.
                return null;
            }
            finally
            {
                _locker.Release();
            }
        }

        public async Task<bool> SaveLocalDeviceAsync(IEnumerable<LocalDeviceModel>? localDevice, string dbPath)
        {
            try
            {
                _locker.Wait();
                // Count() enumerates the sequence; an empty or null input returns false before the
                // file is touched, and finally still releases the lock.
                if (localDevice is null || localDevice.Count() <= 0)
                {
                    return false;
                }
                // Deleting first makes the saved file hold only the given devices rather than
                // merging with older contents.
                if (System.IO.File.Exists(dbPath))
                {
                    System.IO.File.Delete(dbPath);
                }
                _connStr = $"Filename={dbPath}; Password={_pwd}";
                return await Task.Run(() =>
                {
                    using var db = new LiteDatabase(_connStr, LiteDB.BsonMapper.Global);
                    var dbCollection = db.GetCollection<LocalDeviceModel>("DeviceModel", BsonAutoId.ObjectId);
                    return dbCollection.Upsert(localDevice) > 0;
                });
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
            finally
            {
                _locker.Release();
            }
        }
    }
}
