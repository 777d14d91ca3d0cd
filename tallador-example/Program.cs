/*
 * Demonstrates the Tallador store in a fresh folder. The Score table is created asynchronously,
 * and engine frames run until its callback fires. Two rows are then inserted and printed with
 * synchronous calls. Row 1 is deleted asynchronously in the same way, before a parameterised
 * scalar query.
 */
using System;
using System.IO;
using System.Threading;
using QUADETRA.QUADETRATallador;
using SQLite;
using UnityEngine;

public class Score
{
	[PrimaryKey] public int Id { get; set; }
	public string Player { get; set; }
	public int Points { get; set; }
}

public static class Program
{
	public static void Main()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "tallador-example");
		if (Directory.Exists(Application.persistentDataPath))
			Directory.Delete(Application.persistentDataPath, true);
		Tallador db = Tallador.Instance;

		// Async calls answer on the main thread, so frames run until the answer comes.
		bool created = false;
		db.CreateTable<Score>(() => created = true);
		while (!created) { Engine.RunFrame(); Thread.Sleep(1); }

		db.InsertSync(new Score { Id = 1, Player = "Ann", Points = 120 });
		db.InsertSync(new Score { Id = 2, Player = "Bob", Points = 80 });
		foreach (Score s in db.SelectTableSync<Score>())
			Console.WriteLine(s.Id + " " + s.Player + " " + s.Points);

		// Starts at -1 because a deleted-row count is never negative, so the loop below ends only
		// once the callback has run.
		int deleted = -1;
		db.Delete(new Score { Id = 1 }, n => deleted = n);
		while (deleted < 0) { Engine.RunFrame(); Thread.Sleep(1); }
		Console.WriteLine("deleted " + deleted + ", under 100: " + db.ExecuteScalarSync("SELECT Player FROM Score WHERE Points < ?", 100));
	}
}
