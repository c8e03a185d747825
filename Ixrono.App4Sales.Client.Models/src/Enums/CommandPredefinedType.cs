namespace Ixrono.App4Sales.Client.Models.Enums
{
    /// <summary>
    /// A relation-card action the app carries out itself instead of sending it as a command.
    /// </summary>
    public enum CommandPredefinedType
    {
        None,
        CreditCard
    }
}
