namespace App
{
	/// <summary>
	/// Reads a backup set's description: one Key=Value a line, keys SystemName, ClientCode,
	/// LastModifiedBy and Notes. A missing key leaves its field empty; an unknown key is ignored.
	/// </summary>
	public static class BackupDescriptionParser
	{
		public static BackupRecord Parse(string description)
		{
			var lRecord = new BackupRecord { SystemName = "", ClientCode = "", LastModifiedBy = "", Notes = "" };
			foreach (var lLine in description.Split('\r', '\n'))
			{
				var lPair = lLine.Split(new[] { '=' }, 2);
				if (lPair.Length < 2)
					continue;

				switch (lPair[0].Trim())
				{
					case "SystemName":
						lRecord.SystemName = lPair[1].Trim();
						break;
					case "ClientCode":
						lRecord.ClientCode = lPair[1].Trim();
						break;
					case "LastModifiedBy":
						lRecord.LastModifiedBy = lPair[1].Trim();
						break;
					case "Notes":
						lRecord.Notes = lPair[1].Trim();
						break;
				}
			}

			return lRecord;
		}
	}
}
