/*
 * Holds one backup entry as settable properties with no logic or validation, so each string stays
 * null and the date stays default until assigned.
 */
using System;

namespace App
{
    public sealed class BackupRecord
    {
        public BackupRecord()
        {

        }

        public string FileName { get; set; }
            
        public int Index { get; set; }

        public string SystemName { get; set; }
        public string Notes { get; set; }

        public string ClientCode { get; set; }
        public DateTime LastBackupDate { get; set; }
        public string LastModifiedBy { get; set; }
    }
}
