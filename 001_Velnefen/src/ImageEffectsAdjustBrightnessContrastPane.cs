namespace Velnefen
{
}
