namespace Video
{
}
