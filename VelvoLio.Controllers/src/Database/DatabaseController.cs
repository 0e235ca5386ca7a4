/*
 * Wraps one SQLite connection, obtained from the platform's IDBConnection service, behind a lazily
 * created shared instance. The constructor creates the model tables, and the other methods pass
 * queries, reads, deletes, updates and inserts straight to that connection. The transaction
 * helpers act only when the connection's transaction state allows it, so a second BeginTransaction
 * while one is open does nothing.
 */
using System;
using System.Collections.Generic;
using VelvoLio.Interface;
using Xamarin.Forms;
using SQLite;
using System.Linq;
using VelvoLio.Models.DatabaseModels;
using VelvoLio.Models;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Controllers.Database
{
    public class DatabaseController
    {
        SQLiteConnection dbConnection;
        
        private static DatabaseController instance;
        /// <summary>
        /// Created on first read and reused after that, but the public constructor still lets
        /// callers build separate instances, each calling CreateConnection again.
        /// </summary>
        public static DatabaseController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DatabaseController();
                }
                return instance;
            }
        }

        public DatabaseController()
        {
            dbConnection = DependencyService.Get<IDBConnection>().CreateConnection();
            // If one CreateTable throws, the tables after it are skipped and the exception is
            // discarded.
            try
            {
                dbConnection.CreateTable<Site>();
                dbConnection.CreateTable<InstrumentSerialNoModel>();
                dbConnection.CreateTable<ExoFileModel>();
                dbConnection.CreateTable<FileImportDetailsModel>();
                dbConnection.CreateTable<CreateDeployTemplateModel>();
            }
            catch (Exception)
            {
                
            }
        }

        public bool IsTransactionRunning
        {
            get
            {
                return this.dbConnection.IsInTransaction;
            }
        }

        public void BeginTransaction()
        {
            if (!this.dbConnection.IsInTransaction)
            {
                this.dbConnection.BeginTransaction();
            }
        }

        /// <summary>
        /// Commits only an open transaction; with none open it does nothing.
        /// </summary>
        public void EndTransaction()
        {
            if (this.dbConnection.IsInTransaction)
            {
                this.dbConnection.Commit();
            }
        }

        public void AbortTransaction()
        {
            if (this.dbConnection.IsInTransaction)
            {
                this.dbConnection.Rollback();
            }
        }

        /// <summary>
        /// The query runs as raw SQL without parameters, and each row maps to a new T by column
        /// name.
        /// </summary>
        public List<T> GetDataFromDB<T>(string selectQuery) where T : new()
        {
            return this.dbConnection.Query<T>(selectQuery);
        }

        #region GetItems

        public List<T> GetItems<T>() where T : new()
        {
            return this.dbConnection.Table<T>().ToList();
        }
        #endregion

        #region Remove Item(s)
        public int DeleteItems<T>() where T : class
        {
            return this.dbConnection.DeleteAll<T>();
        }
        public bool DeleteItem<T>(T item) where T : class
        {
            // Delete returns the number of rows affected, so true means exactly one row matched
            // the item's primary key.
            return this.dbConnection.Delete(item) == 1;
        }
        #endregion

        #region Modify Item
        public int SaveItems<T>(List<T> items) where T : class
        {
            // Passing true runs all the updates in one transaction; the result is the total number
            // of rows updated.
            return this.dbConnection.UpdateAll(items, true);
        }

        public bool SaveItem<T>(T item) where T : class
        {
            return this.dbConnection.Update(item) == 1;
        }

        /// <summary>
        /// Unlike SaveItem, this inserts rather than updates, and it returns 0 without touching the
        /// database when there is no connection.
        /// </summary>
        public int SaveItemNoLock<T>(T item) where T : IBusinessEntity
        {
            if (dbConnection == null) { return 0; }
            return  dbConnection.Insert(item);
        }

        public int SaveItemsNoLock<T>(IEnumerable<T> items) where T : IBusinessEntity
        {
            int count = 0;
            // The count is of items visited, not rows inserted, because SaveItemNoLock's result is
            // ignored: three items give 3. If an insert throws, the whole batch rolls back and no
            // count is returned.
            this.dbConnection.RunInTransaction(() =>
            {
                foreach(T item in items)
                {
                    this.SaveItemNoLock<T>(item);
                    count++;
                }
            });
            return count;
        }
        #endregion

    }
}
