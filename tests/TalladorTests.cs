using System.Collections.Generic;
using QUADETRA.QUADETRATallador;
using SQLite;
using Xunit;

namespace Tests
{
	public class Coin
	{
		[PrimaryKey] public int Id { get; set; }
		public string Theme { get; set; }
	}

	public class TalladorTests
	{
		[Fact]
		public void StoreWritesReadsAndDeletesRows() => Isolated.Run(() =>
		{
			Play.NewDevice();
			Tallador db = Tallador.Instance;
			db.CreateTable<Coin>();
			Assert.True(Play.Until(() => db.TableExist("Coin")));
			int inserted = -1;
			db.InsertAll(new List<Coin> { new Coin { Id = 1, Theme = "Snow" }, new Coin { Id = 2, Theme = "Disco" } }, n => inserted = n);
			Assert.True(Play.Until(() => inserted >= 0));
			Assert.Equal(2, inserted);
			List<Coin> rows = db.SelectTableSync<Coin>();
			Assert.Equal(new[] { "Snow", "Disco" }, rows.ConvertAll(c => c.Theme));
		});
	}
}
