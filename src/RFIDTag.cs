/*
 * Pairs a tag id with a read count that starts at zero and only grows, one step per MaisUmRegistro
 * call.
 */
namespace SelvaVel
{
    public class RFIDTag
    {
        public string Id { get => _id; set => _id = value; }
        public int Qtd {
            get => _qtd;
        }

        private string _id;
        private int _qtd;

        public void MaisUmRegistro() {
            _qtd++;
        }

        public RFIDTag()
        {
        }

        public RFIDTag(string id)
        {
            Id = id;
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
