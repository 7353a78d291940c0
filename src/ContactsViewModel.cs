/*
 * Serves the contacts screen: it loads the 'contacts' text and passes the general service's user
 * list through unchanged.
 */
using System.Collections.Generic;

namespace Chronos
{
    public class ContactsViewModel : BaseViewModel
    {
        public ContactsViewModel(IGeneralService generalService) : base()
        {
            _service = generalService;
            Keys = "'contacts'";
            FillStrings();

        }
        public List<ContactUser> Getusers()
        {
            return _service.GetUsers();
        }
    }
}
