/* Stand-in for the native key-encryption library KeyEncryptCLR.dll (outside code, not in this tree).
 * Own scheme, written from 053's callers: every answer is derived from the inputs through
 * HMAC-SHA256 (OpenSSL) under the stand-in key below; the radio stand-in (stubs/RadioStandIn) answers
 * through the same library.
 *   stream(label, seed, n) = HMAC(Key, label | seed | counter32le) for counter 0, 1, ... cut to n bytes.
 *   DPS_EncryptOneKeySdk:    16/24/32 key bytes (bit length 0/1/2) XOR stream("OneKey", random32le),
 *                            written as upper-case hex, 2 characters a byte; returns 0 on success.
 *   CaculateAuthResponseSDK: response = stream("Auth", challenge, len); returns 1.
 *   DealWithTransmitFuncSDK: out = in XOR stream("Transmit", 10-byte challenge, len); returns 1.
 *   DecryptFileDataFcr:      file = salt[16] | n (16-bit LE) | n bytes XOR stream("Fcr", salt) | any padding;
 *                            writes the n plain bytes; returns 1, or 0 when n does not fit. A licence file as
 *                            008's WriteLicenseFile takes it is 285 bytes with n = 162. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>
#include <openssl/hmac.h>

#define RANDOM_LEN 10 /* the device challenge length (RandomLen in the program) */

static const char Key[] = "WELRITO KeyEncryptCLR stand-in key";

static void stream(const char *label, const unsigned char *seed, size_t seedLen, unsigned char *out, size_t n)
{
    size_t labelLen = strlen(label), done = 0;
    unsigned char *msg = malloc(labelLen + seedLen + 4), block[EVP_MAX_MD_SIZE];
    unsigned int blockLen;
    memcpy(msg, label, labelLen);
    memcpy(msg + labelLen, seed, seedLen);
    for (uint32_t counter = 0; done < n; counter++) {
        for (int i = 0; i < 4; i++) msg[labelLen + seedLen + i] = (unsigned char)(counter >> (8 * i));
        HMAC(EVP_sha256(), Key, sizeof Key - 1, msg, labelLen + seedLen + 4, block, &blockLen);
        size_t take = n - done < blockLen ? n - done : blockLen;
        memcpy(out + done, block, take);
        done += take;
    }
    free(msg);
}

unsigned char DPS_EncryptOneKeySdk(const unsigned char *pData, int DataBitlen, int randomNumber, unsigned char *output)
{
    if (DataBitlen < 0 || DataBitlen > 2) return 1;
    size_t n = 16 + 8 * (size_t)DataBitlen;
    unsigned char seed[4], pad[32];
    for (int i = 0; i < 4; i++) seed[i] = (unsigned char)((uint32_t)randomNumber >> (8 * i));
    stream("OneKey", seed, 4, pad, n);
    static const char hex[] = "0123456789ABCDEF";
    for (size_t i = 0; i < n; i++) {
        unsigned char b = pData[i] ^ pad[i];
        output[2 * i] = hex[b >> 4];
        output[2 * i + 1] = hex[b & 15];
    }
    return 0;
}

unsigned char CaculateAuthResponseSDK(const unsigned char *pAuthData, unsigned char *pResponseData, unsigned short DataBytelen)
{
    unsigned char *challenge = malloc(DataBytelen + 1);
    memcpy(challenge, pAuthData, DataBytelen); /* the response buffer may be the challenge itself */
    stream("Auth", challenge, DataBytelen, pResponseData, DataBytelen);
    free(challenge);
    return 1;
}

unsigned char DealWithTransmitFuncSDK(const unsigned char *pRandomData, const unsigned char *pDataIn, unsigned char *pDataOut, unsigned short DataBytelen)
{
    unsigned char *pad = malloc(DataBytelen + 1);
    stream("Transmit", pRandomData, RANDOM_LEN, pad, DataBytelen);
    for (size_t i = 0; i < DataBytelen; i++) pDataOut[i] = pDataIn[i] ^ pad[i];
    free(pad);
    return 1;
}

uint32_t DecryptFileDataFcr(const unsigned char *ptrFileData, uint32_t nLenData, unsigned char *pDataOut, uint32_t *pDataOutlen)
{
    if (nLenData < 18) return 0;
    uint32_t n = ptrFileData[16] | (uint32_t)ptrFileData[17] << 8;
    if (n > nLenData - 18) return 0;
    unsigned char *pad = malloc(n + 1);
    stream("Fcr", ptrFileData, 16, pad, n);
    for (uint32_t i = 0; i < n; i++) pDataOut[i] = ptrFileData[18 + i] ^ pad[i];
    free(pad);
    *pDataOutlen = n;
    return 1;
}
