/*
 * Consent callbacks for agree and decline, each with a COPPA flag, plus OnRewoke and a
 * three-valued consent state.
 */
namespace RalroLix {
    public interface IConsentListener {
        void OnAgree(bool useCOPPA);
        void OnDecline(bool useCOPPA);
        void OnRewoke();
    }

    public enum ConsentState {
        UNKNOWN,
        APPROVED,
        REJECTED
    }
}
