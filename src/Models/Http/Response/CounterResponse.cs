/*
 * Counter list reply. CounterResponse wraps a datos list of Counter items, and each item has an
 * id, a texto, a color stored as a string and an integer tipo.
 */
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class Counter
    {
        public string id { get; set; }

        public string texto { get; set; }

        public string color { get; set; }

        public int tipo { get; set; }

        public Counter()
        {
        }
    }

    public class CounterResponse
    {
        public string sesion { get; set; }

        public int op { get; set; }

        public List<Counter> datos { get; set; }

        public int origen { get; set; }

        public CounterResponse()
        {
        }
    }
}
