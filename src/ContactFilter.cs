/*
 * Immutable records that carry contact search criteria, sales activity filters, purchase
 * statistics and facet counts; a ContactFilter holds two separate PurchaseFilter values, one for
 * Bought and one for NotBought.
 */
namespace SmsMarketer.Desktop;

/// <summary>
/// Every parameter defaults to null, so callers name only the criteria they set; as a record, two
/// filters holding equal values compare equal.
/// </summary>
public sealed record ContactFilter(
    string? Search = null,
    string? Category = null,
    string? Job = null,
    string? Area = null,
    string? City = null,
    string? Salesman = null,
    string? ClientGroup = null,
    bool? ErpActive = null,
    bool? Active = null,
    string? Source = null,
    string? Categ1 = null,
    PurchaseFilter? Bought = null,
    PurchaseFilter? NotBought = null);

/// <summary>Sales activity filter.</summary>
public sealed record PurchaseFilter(
    string? Tree = null, string? ItemGroup = null, string? KrivekGroup = null, string? Family = null,
    string? State = null, string? Origin = null, string? From = null, string? To = null);

/// <summary>One combination of sold product segmentation keys with document stats.</summary>
public sealed record Purchase(
    string? Tree, string? ItemGroup, string? KrivekGroup, string? Family,
    string? State, string? Origin, string? FirstDate, string? LastDate,
    int Documents, decimal Amount);

/// <summary>Aggregated value with its count.</summary>
public sealed record Facet(string? Value, int Count);
