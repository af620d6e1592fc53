/*
 * Opens the upload-status SQLite database at Global.GetUploadDbPath and exposes its
 * TblUploadStatus rows.
 */
using System.ComponentModel.DataAnnotations;
using MicroCourse.Service;
using Microsoft.EntityFrameworkCore;

namespace MicroCourse.Service
{
    internal class UploadDbContext : DbContext
    {
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Pooling=False makes each closed connection release the database file.
            optionsBuilder.UseSqlite($"DataSource = {Global.GetUploadDbPath()};Pooling=False");
        }

        public DbSet<TblUploadStatus> TblUploadStatus { get; set; }
    }
}
