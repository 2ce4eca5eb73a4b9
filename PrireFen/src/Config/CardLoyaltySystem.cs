/*
 * Card loyalty service settings: Url, enabled flag, bonus and deposit payment type ids,
 * credentials and advanced options.
 */
using System;
using WaiterServer.Shared;

namespace PrireFen.Config;

public record CardLoyaltySystem
{
    public CardLoyaltySystem()
    {
        _url = "http://127.0.0.1:7001";
        Advanced = new CardAdvancedLoyalty();
    }

    private string _url;

    [NameInLog("Url")] public string Url
    {
        get => _url;
        set => _url = string.IsNullOrWhiteSpace(value) ? string.Empty : (value.ToLower().Contains("http") ? value.ToLower() : "http://" + value.ToLower());
    }
    [NameInLog("State")] public bool Enabled { get; set; }
    [NameInLog("Bonus payment type")] public Guid BonusPaymentTypeId { get; set; }
    [NameInLog("Deposit payment type")] public Guid DepositPaymentTypeId { get; set; }
    public string UserName { get; set; }
    public string UserSecret { get; set; }
    public CardAdvancedLoyalty Advanced { get; set; }
}
