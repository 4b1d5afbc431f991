using Xunit;

namespace Bridge.Tests;

/// <summary>
/// Word and Excel cannot be started here, so each job answers as it does where they are absent.
/// </summary>
public sealed class OfficeTests
{
    [Theory]
    [InlineData("{\"handler\":\"PrintWord\",\"data\":{\"file\":\"letter.docx\",\"print\":1}}", "{\"isOk\":false,\"message\":\"Word kan niet geopend worden of is niet geïnstalleerd, controleer je instellingen\"}")]
    [InlineData("{\"handler\":\"PrintExcel\",\"data\":{\"file\":\"sheet.xlsx\",\"print\":1}}", "{\"isOk\":false,\"message\":\"Excel kon niet geopend worden of is niet geïnstalleerd, controleer de instellingen\"}")]
    [InlineData("{\"handler\":\"OpenWord\",\"data\":{\"file\":\"letter.docx\"}}", null)]
    [InlineData("{\"handler\":\"CheckWordAddIn\",\"data\":{\"name\":\"Add-in\"}}", "-1")]
    public void AnswersWithoutWordOrExcel(string request, string answer)
    {
        Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(answer), Wire.Send(request));
    }
}
