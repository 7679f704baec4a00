// The game's settings asset (FeedGameplaySettings), which the editor holds and GameplaySettings
// carries across scenes: the animals, the products and pie items, the open steps and the porridge
// colours. The Cow and the Cat are open at start; feeding one while the other rests opens the Pig
// (with honey); the Lion comes with the full version. The porridge scene's spoon and plate are
// items open at start: its scenario leaves out the objects of unopened items. Every scene reads
// this one asset.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class GameAsset
	{
		public const string Cow = "Cow", Cat = "Cat", Pig = "Pig", Lion = "Lion";
		public const string Milk = "Milk", Oats = "Oats", Honey = "Honey";
		public const string Flour = "Flour", Apple = "Apple", Cheese = "Cheese", Banana = "Banana", Jam = "Jam", Lattice = "Lattice";
		public static readonly string[] PieProducts = { Flour, Apple, Cheese, Banana, Jam };

		public static FeedGameplaySettings Build()
		{
			AnimalSettings Animal(string id, bool open) => Make.Asset<AnimalSettings>(id, ("_animalId", id), ("_isOpenedOnStart", open), ("_image", Make.Blank()), ("_plateSprite", Make.Blank()));
			ItemSettings Product(string id, bool open) => Make.Asset<ProductSettings>(id, ("_itemId", id), ("_isOpenedOnStart", open), ("_image", Make.Blank()),
				("_size", ProductSize.Medium), ("_location", ProductLocation.Shelf));
			var animals = new[] { Animal(Cow, true), Animal(Cat, true), Animal(Pig, false), Animal(Lion, false) }.ToList();
			var products = new[] { Milk, Oats }.Concat(PieProducts).Select(id => Product(id, true)).Append(Product(Honey, false)).ToList();
			products.AddRange(new[] { Lattice, "Spoon", "Plate" }.Select(id => Make.Asset<ItemSettings>(id, ("_itemId", id), ("_isOpenedOnStart", true), ("_image", Make.Blank()))));
			OpenStep Step(int animal, params string[] items) => new OpenStep { name = (animal + 1).ToString(), animal = animals[animal], products = products.Where(p => items.Contains(p.ItemId)).ToList() };

			var settings = Make.Asset<FeedGameplaySettings>("FeedGameplaySettings");
			settings.animals = animals;
			settings.products = products;
			settings.levelsOpenLogic = new List<OpenStep> { Step(0, Milk, Oats), Step(1, PieProducts), Step(2, Honey) };
			settings.fullVersionSteps = new List<OpenStep> { Step(3) };
			settings.itemsOpenLogicPie = new List<PieOpenStep>();
			settings.itemsPremium = new List<ItemSettings>();
			settings.bonuses = new List<Bonus>();
			settings.porridgeColors = new List<Color> { new Color(1f, 0.85f, 0.4f, 1f), new Color(0.7f, 0.4f, 0.8f, 1f) };
			return settings;
		}

		public static T Item<T>(string id) where T : ItemSettings => (T)GameplaySettings.Instance.feedGameplaySettings.products.First(p => p.ItemId == id);
	}
}
