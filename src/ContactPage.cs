namespace SmsMarketer.Desktop;

/// <summary>One page of the contact list.</summary>
public sealed record ContactPage(int Total, List<Contact> Items);
