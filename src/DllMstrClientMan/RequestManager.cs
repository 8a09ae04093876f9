namespace DllMstrClientMan
{
    partial class RequestManager
    {
    }
}
