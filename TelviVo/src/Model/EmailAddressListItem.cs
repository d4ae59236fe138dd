/*
 * Plain data item for one email address, carrying its own remove command.
 */
using System.Windows.Input;

namespace TelviVo.Model
{
    public class EmailAddressListItem
    {
        public int Id { get; set; }
        public string Address { get; set; }
        public ICommand RemoveCommand { get; set; }
    }
}
