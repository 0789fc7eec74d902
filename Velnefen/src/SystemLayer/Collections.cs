namespace SystemLayer
{
}
