namespace LanvaNix.Protocols
{
}
