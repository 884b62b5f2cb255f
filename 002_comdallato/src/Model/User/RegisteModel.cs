/*
 * Holds registration input: phone number, check code, password and union id.
 */
namespace com.dallato.Model.User
{
    public class RegisteModel
    {
        public long phone_num { get; set; }

        public string checkCode { get; set; }

        public string password { get; set; }

        public string union_id { get; set; }
    }
}
