/*
 * Marker attribute carrying one public flag, AllMembers, and no other behaviour.
 */
namespace Foundation {
    
    public class PreserveAttribute : System.Attribute {
    	public bool AllMembers;
    	public PreserveAttribute() {
    	}
    }
}
