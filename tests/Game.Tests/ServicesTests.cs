using Xunit;

/// <summary>
/// The rules of the game's services that the jobs rest on.
/// </summary>
public class ServicesTests
{
	const string json = @"{
		""locale"": ""ru_Ru"",
		""ui"": [ { ""ID"": ""loading"", ""value"": ""Loading"" } ],
		""abilities"": [ { ""ID"": ""Damage"", ""values"": { ""Title"": ""Strike"", ""Description"": ""Hits the front enemy"" } } ],
		""cutscenes"": [ { ""ID"": ""intro_1"", ""value"": ""Hello!"" } ]
	}";

	[Fact]
	public void LocalizationIsFoundByTypeAndId()
	{
		var loc = LocalizationManager.FromJson(json, "ru_Ru");

		Assert.Equal("Loading", loc.GetData(LocalizationDataType.ui).Find(l => l.ID == "loading").GetValue());
		Assert.Null(loc.GetData(LocalizationDataType.abilities).Find(l => l.ID == "loading"));
		var damage = loc.GetData(LocalizationDataType.abilities).Find(l => l.ID == "Damage");
		Assert.Equal("Strike", damage.GetValue("Title"));
		Assert.Equal("Strike", damage.GetValue());
		Assert.Equal("Hits the front enemy", damage.GetValue("Description"));
	}

	[Fact]
	public void MissingKeysAndCategoriesFallBack()
	{
		var loc = LocalizationManager.FromJson(json, "en_US");

		// A one-text entry answers every key with its text; a missing key of a keyed entry is "".
		Assert.Equal("Hello!", loc.cutscenes.Find(l => l.ID == "intro_1").GetValue("Title"));
		Assert.Equal(string.Empty, loc.abilities.Find(l => l.ID == "Damage").GetValue("Lore"));
		Assert.Equal(string.Empty, BaseLocalization.empty.GetValue("Title"));
		// Categories absent from the file are empty, never null; the file's locale wins.
		Assert.Empty(loc.GetData(LocalizationDataType.push));
		Assert.Empty(LocalizationManager.FromJson(null, "en_US").GetData(LocalizationDataType.ui));
		Assert.Equal("ru_Ru", loc.locale);
	}
}
