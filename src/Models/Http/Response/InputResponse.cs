/*
 * Input catalogue reply. InputResponse groups Input records into InputList entries, each labelled
 * by a tipo_input string. Input also serves as a SQLite table row, with id as its primary key and
 * marked unique.
 */
using SQLite;
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class InputResponse
    {
        public string session { get; set; }

        public int op { get; set; }

        public List<InputList> inputs { get; set; }

        public InputResponse()
        {
        }
    }

    public class Input
    {
        [PrimaryKey]
        [Unique]
        public string id { get; set; }

        public string texto { get; set; }

        public int color { get; set; }

        public bool noTerminal { get; set; }

        public bool isAllowed { get; set; }

        public Input()
        {
        }
    }

    public class InputList
    {
        public string tipo_input { get; set; }

        public List<Input> lista { get; set; }

        public InputList()
        {
        }
    }
}
