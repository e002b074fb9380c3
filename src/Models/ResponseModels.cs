namespace ELGGAPI.Models
{
    /// <summary>
    /// Body of every API answer: Data on success, Message when something went wrong.
    /// </summary>
    public class Response<T>
    {
        public T Data { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// Body of every POST: the caller's token and the payload.
    /// </summary>
    public class Request<T>
    {
        public string access_token { get; set; }
        public T Data { get; set; }
    }
    public class Idclass
    {
        public int id { get; set; }
    }
    public class GUIDclass
    {
        public string guid { get; set; }
    }
    public class Textclass
    {
        public string text { get; set; }
    }
}
