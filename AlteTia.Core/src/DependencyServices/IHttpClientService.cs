/*
 * Remote calls made by the app, each asynchronous: verifying a unique ID, counting affiliates,
 * moving progress data up and down as strings, and reporting or listing sponsors.
 */
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.DependencyServices {
    public interface IHttpClientService {
        Task<int> GetAffiliateCount(string uniqueID);

        Task<bool> VerifyUniqueID(string uniqueID);

        Task<string> DownloadProgressDataAsync(string code);

        /// <summary>
        /// The code may be omitted, in which case it is null.
        /// </summary>
        Task<string> UploadProgressDataAsync(string data, string code = null);

        Task SubmitSupportRequestDataAsync(string supportID, string contactType);

        Task ReportSponsoringPurchase(string name, string mail, string purchaseID, double price, string currencyCode);

        Task<Sponsor[]> GetSponsors();
    }
}
