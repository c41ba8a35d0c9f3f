/*
 * Fixed identifiers shared by the rest of the driver. Product1 is the only product listed in
 * CreateDriverInfo, and FetchProductInformation reads it back as the first supported product. The
 * device GUIDs are used in two places: BuildDevices declares the devices under them, and
 * InputPoller raises events against the same values. Both sides take them from here, so they stay
 * matched. InputIds is indexed by zone minus one, so "di1" maps to InputIds[0] and "di20" to
 * InputIds[19].
 */
using System;
using VideoOS.Platform.DriverFramework.Definitions;

namespace LaserWatchDriver
{
    public static class Constants
    {
        /// <summary>
        /// The product GUID and name are reported through ProductInformation as the device's
        /// product ID and product name.
        /// </summary>
        public static readonly ProductDefinition Product1 = new ProductDefinition() { Id = new Guid("571dc0a0-83e8-4c88-b33a-4bb422bf8d45"), Name = "LaserWatch Driver" };
        /// <summary>
        /// Passed as the driver's ID to DriverInfo in CreateDriverInfo.
        /// </summary>
        public static readonly Guid DriverId = new Guid("e6176ced-ec83-49dd-b599-13b13c1fae38");

        // Common input IDs up to 20 
        public static readonly Guid[] InputIds = new Guid[] {
                new Guid("f2b6d370-a15e-4d4b-9cc6-b6f284be16de"),               // 1 - zone 1
                new Guid("6578a2e7-9074-41c2-8b0d-db0aeb3f21ee"),               // 2 - zone 2
                new Guid("4ed24d20-353b-4d5b-b448-126a3298ba32"),               // 3 - zone 3
                new Guid("caa71807-ee12-4688-95aa-364f9ebecbde"),               // 4 - zone 4
                new Guid("67e9d0c2-829d-4649-8e81-d8c7358191c2"),               // 5 - zone 5
                new Guid("805acb66-c91e-4b6c-b9bc-2c7d5ebd7b89"),               // 6 - zone 6
                new Guid("1c0d0301-fbba-4510-9d5d-ecac115ca078"),               // 7 - zone 7
                new Guid("124cd1bf-7d78-40ca-8277-889e6a8a722a"),               // 8 - zone 8
                new Guid("7dc28fcf-c1a8-44bd-855e-29b8718f9628"),               // 9 - zone 9
                new Guid("e63bc4c5-d89f-47ac-8a81-c75d26869b4f"),               // 10 - zone 10
                new Guid("4db19025-1bb1-40d6-b254-542174b21a5d"),               // 11 - zone 11
                new Guid("d9b910c0-bcbe-4b13-bfde-e09ac08931e7"),               // 12 - zone 12
                new Guid("7054750f-4603-444e-bbb6-d2beffb6ecd0"),               // 13 - zone 13
                new Guid("73d37d1e-4871-4ece-8588-7bf5bb09bb32"),               // 14 - zone 14
                new Guid("99a5ef65-5fce-4e49-bf0d-05fa8aabf142"),               // 15 - zone 15
                new Guid("dd162be3-11b3-4f5b-91eb-813876af0c7f"),               // 16 - zone 16
                new Guid("1e5c74b5-e6f8-4c37-aa79-3d737e9246c8"),               // 17 - zone 17
                new Guid("65184e98-8e1f-4632-9476-b1df24309f1b"),               // 18 - zone 18
                new Guid("4ffdc5dc-3af4-4494-a9f4-6b8784c3481b"),               // 19 - zone 19
                new Guid("bc1da7e9-2ccf-4ec9-a763-36e95405684f"),               // 20 - zone 20

        };
        /// <summary>
        /// Device ID of the input for gateway messages whose "input" is "refpoint", declared after
        /// the twenty zone inputs.
        /// </summary>
        public static readonly Guid ReferencePointId = new Guid("d1cfe7f4-43c8-4174-b90d-fa50dbf9fe0c");
        /// <summary>
        /// Device ID of the input for gateway messages whose "input" is "wa", declared last in
        /// BuildDevices.
        /// </summary>
        public static readonly Guid WeatherAlarmId = new Guid("dc3c2a68-3c5d-4810-84da-bb9717506689");

        /// <summary>
        /// Device ID of the single output device, declared with both set-state and trigger support.
        /// </summary>
        public static readonly Guid Output1Id = new Guid("3e870cb6-a572-4b7e-b7db-e63ce5a4c698");
    }
}
